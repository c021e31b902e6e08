/*
 * Creates, fetches and removes issues by IssueId, and updates the occurrence references of an
 * issue.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using JetBrains.Util;

namespace DPA.Core.Storage
{
  public interface IIssueStorage
  {
    void CreateIssue(IssueId issuedId, DalIssue dalIssue);

    /// <summary>
    /// Takes the last, max and last-over-threshold occurrence ids, in that order, then the stack
    /// trace id.
    /// </summary>
    void UpdateIssueOccurrence(IssueId issueId, OccurrenceId lastOccurrenceId, OccurrenceId maxOccurrenceId, OccurrenceId lastOccurrenceOverThreshold, StackTraceId stacktraceId);

    void RemoveIssue(IssueId issueId);

    DalIssue GetIssue(IssueId issue);
    void LogStatistics();
  }
}
