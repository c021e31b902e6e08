/*
 * Persists and loads issues and occurrences for one IssueType. It works with stored issues through
 * matcher hashes, loads the data used for matching, creates issues or updates them with three
 * occurrences (last, max and last over threshold) and prunes occurrences against a set of ids. The
 * generic form adds typed payloads for issue matching data and occurrences.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage.Dal;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  public interface IIssuePersistenceHelper
  {
    IssueType IssueType { get; }
    Issue LoadIssue(IssueId issueId);
    /// <summary>
    /// Returns the stored occurrence paired with a long value.
    /// </summary>
    Tuple<DalBaseOccurrence, long> LoadDalOccurrence(OccurrenceId occurrenceId);
    IEnumerator<IssueId> GetIssuesEnumerator();
    /// <summary>
    /// The ids to keep come as a HashSet, so membership checks take constant time.
    /// </summary>
    void CleanUpOccurrences(HashSet<OccurrenceId> aliveOccurrences);
    void RemoveIssue(IssueMatcherHash hash, IssueId issueId);
    void RemoveOccurrence(OccurrenceId occurrenceId);
    StackTrace PersistStackTrace(RuntimeStackTrace runtimeStackTrace, ISessionMetadata sessionMetadata);
    /// <summary>
    /// Returns an array, since one matcher hash can map to several stored issues.
    /// </summary>
    KeyValuePair<IssueId, DalIssue>[] GetDalIssues(IssueMatcherHash hash);

    void UpdateIssueOccurrence(IssueId issueId, Occurrence lastOccurrence, Occurrence maxOccurrence,
      Occurrence lastOccurrenceOverThreshold, StackTrace stacktrace);
  }

  /// <summary>
  /// TIssuePayload is constrained to IIssuePayload of itself, so payload members can work with the
  /// concrete payload type.
  /// </summary>
  public interface IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload> : IIssuePersistenceHelper
    where TIssuePayload : IIssuePayload<TIssuePayload>
    where TOccurrencePayload : IOccurrencePayload
  {
    IssueMatchData<TIssuePayload> LoadIssueMatchingData(IssueId issueId, DalIssue dalIssue);

    /// <summary>
    /// Takes the same three occurrences that UpdateIssueOccurrence applies to an existing issue,
    /// but in their typed form.
    /// </summary>
    IssueId CreateIssue(IssueMatchData<TIssuePayload> issueMatchingData, Occurrence<TOccurrencePayload> lastOccurrence,
      Occurrence<TOccurrencePayload> maxOccurrence, Occurrence<TOccurrencePayload> lastOccurrenceOverThreshold);

    Occurrence<TOccurrencePayload> PersistOccurrence(Occurrence<TOccurrencePayload> occurrence);
    Occurrence<TOccurrencePayload> LoadOccurrence(OccurrenceId occurrenceId);
  }
}
