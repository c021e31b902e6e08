/*
 * A non-null live dictionary of current issues keyed by issue id, with a processing state provided
 * asynchronously alongside it.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface IActualIssuesOverThreshold
    {
        [NotNull] IDictionaryEvents<IssueId, Issue> ActualIssues { get; }
        IAsyncDataProvider<ProcessingState> State { get; }
    }
}
