/*
 * Keeps the stored form of every issue in one persistent map keyed by issue id. The caller
 * supplies the id on create, and every read or write locks on the map.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Application.PersistentMap;
using JetBrains.Util;

namespace DPA.Core.Storage.Impl
{
  [UsedImplicitly]
  public class IssueStorage : IIssueStorage
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<IssueStorage>();
    private readonly IPersistentSortedMap<IssueId, DalIssue> myIssues;

    public IssueStorage([NotNull] IStorageScope storageScope)
    {
      myIssues = storageScope.GetMap("Issues", IssueId.UnsafeMarshaller, DalMarshallers.Unmanaged<DalIssue>());
    }

    public void CreateIssue(IssueId issuedId, DalIssue dalIssue)
    {
      lock (myIssues)
        myIssues[issuedId] = dalIssue;
    }

    public void UpdateIssueOccurrence(IssueId issueId, OccurrenceId lastOccurrenceId, OccurrenceId maxOccurrenceId,
      OccurrenceId lastOccurrenceOverThreshold, StackTraceId stacktraceId)
    {
      // Reads the current record and writes back a copy with the stack and the three occurrence
      // ids replaced and Type kept. The read and the write sit in one lock, so concurrent updates
      // to the same issue can't interleave and lose each other's fields.
      lock (myIssues)
        myIssues[issueId] = myIssues[issueId] with
        {
          StackTraceId = stacktraceId, LastOccurrenceId = lastOccurrenceId, MaxOccurrenceId = maxOccurrenceId,
          LastOccurrenceOverThresholdId = lastOccurrenceOverThreshold
        };
    }

    public void RemoveIssue(IssueId issueId)
    {
      lock (myIssues)
        myIssues.Remove(issueId);
    }

    public DalIssue GetIssue(IssueId issue)
    {
      lock (myIssues)
        return myIssues[issue];
    }

    public void LogStatistics() => ourLogger.Info($"Issues: {myIssues.Count}");
  }
}
