/*
 * Converts SQL command duration issues to DAL form and keeps them in the scope's
 * ActualSqlCommandDurationIssues map. The shared ProtocolPersistence performs the conversion with
 * the two payload lambdas. AddIssue converts and stores by issue id, and RemoveIssue deletes by
 * id.
 */
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlCommandDurationIssueProtocolPersistence : IIssueProtocolPersistence
  {
    private readonly RdMap<IssueId, IssueInfo<SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload>> myProtocolIssues;
    private readonly ProtocolPersistence myProtocolPersistence;

    public SqlCommandDurationIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence)
    {
      myProtocolIssues = root.ActualSqlCommandDurationIssues;
      myProtocolPersistence = protocolPersistence;
    }

    public IssueInfo<SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<SqlCommandTextIssuePayload, DurationOccurrencePayload> allocationIssue)
    {
      // Each TimeSpan is stored as its Ticks, counted in 100-nanosecond units, so a 1.5 ms maximum
      // becomes 15000. Count and CountOverThreshold pass through unchanged.
      return myProtocolPersistence.PersistIssue(allocationIssue,
        h => new DurationDalOccurrencePayload(
          h.MaxDuration.Ticks, h.TotalDuration.Ticks,
          h.Count, h.CountOverThreshold,
          h.ActualThreshold.Ticks),
        h => new SqlCommandTextDalIssuePayload(myProtocolPersistence.PersistString(h.CommandText)));
    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
      // The cast throws InvalidCastException for an issue whose payloads are not the SQL text and
      // duration types.
      myProtocolIssues.Add(issue.IssueId, PersistIssue((global::DPA.Core.Model.Issue<SqlCommandTextIssuePayload, DurationOccurrencePayload>)issue));
    }

    public void RemoveIssue(IssueId issueId)
    {
      myProtocolIssues.Remove(issueId);
    }
  }
}
