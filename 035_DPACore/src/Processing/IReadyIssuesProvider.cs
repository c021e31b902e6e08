/*
 * Exposes issues ready for consumers as an observable dictionary with a ProcessingState provider,
 * and outdates single issues by id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface IReadyIssuesProvider
  {
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    IAsyncDataProvider<ProcessingState> State { get; }
    void OutdateIssue(IssueId issueId);
  }
}
