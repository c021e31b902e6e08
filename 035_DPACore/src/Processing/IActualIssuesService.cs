/*
 * Keeps the current set of issues, keyed by IssueId, as an observable dictionary. Consumers watch
 * it and the ProcessingState provider, load the set under a cancellation token and mark single
 * issues outdated.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using System.Threading;

namespace DPA.Core.Processing
{
    public interface IActualIssuesService
    {
        void Outdate(IssueId issueId);

        [NotNull]
        IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

        IAsyncDataProvider<ProcessingState> State { get; }

        /// <summary>
        /// The token lets a caller abandon the load part way through.
        /// </summary>
        void LoadActualIssues(CancellationToken cancellationToken);
    }
}
