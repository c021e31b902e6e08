/*
 * Exposes the issues left active after codebase filtering, together with their ProcessingState,
 * and lets callers request a fresh analysis.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface ICodebaseFilterService
  {
    IDictionaryEvents<IssueId, Issue> ActiveIssues { get; }

    IAsyncDataProvider<ProcessingState> State { get; }

    void Reanalyze();
  }
}
