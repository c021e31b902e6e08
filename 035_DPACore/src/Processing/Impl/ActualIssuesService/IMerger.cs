/*
 * Merges matched session issues and archived issues into one observable dictionary of actual
 * issues. It reacts when a session finishes and outdates single issues by id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public interface IMerger
  {
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    void AddIssue(SessionIssue matchedIssue);

    void OnSessionFinished(ISession session);

    void AddArchivedIssue(Issue issue);

    void OutdateIssue(IssueId issueId);
  }
}
