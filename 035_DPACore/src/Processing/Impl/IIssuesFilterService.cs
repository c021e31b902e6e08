/*
 * Exposes the issues passing the filter stage, with their ProcessingState.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl
{
  public interface IIssuesFilterService
  {
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }
    IAsyncDataProvider<ProcessingState> State { get; }
  }
}
