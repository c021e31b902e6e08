/*
 * Derives a scope's processing state from the ready-issues provider and the codebase filter
 * service, whose state is first passed through Switch(). The result is Ready only when both inputs
 * are Ready, and each pair of input states is written to the verbose log.
 */
using JetBrains.Common.Util.DataPipes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing
{
    public class ScopeProcessingState
    {
        private static readonly ILogger ourLog = Logger.GetLogger<ScopeProcessingState>();

        public IAsyncDataProvider<ProcessingState> State { get; }

        public ScopeProcessingState(IReadyIssuesProvider readyIssuesProvider, ICodebaseFilterService codebaseFilterService)
        {
            State = CombineEx.Combine(readyIssuesProvider.State, codebaseFilterService.State.Switch(),
                (ProcessingState readyIssuesProviderState, ProcessingState codebaseFilterServiceState) =>
                {
                    ourLog.Verbose($"readyIssuesProviderState: {readyIssuesProviderState}, codebaseFilterService: {codebaseFilterServiceState}");
                    return readyIssuesProviderState.Combine(codebaseFilterServiceState);
                });
        }
    }
}
