/*
 * Whenever the protocol solution reports a configuration, asks the processing scope container, on
 * a background task, to get or create the processing scope for it.
 */
using DPA.Core.Assembler;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.DPA.Protocol.Core;

namespace JetBrains.DPA.Protocol.Backend.DpaSolutionScope
{
    [UsedImplicitly]
    public class BackendProtocolSolutionService
    {
        public BackendProtocolSolutionService([NotNull] DpaProtocolSolution solution, [NotNull] IProcessingScopeContainer solutionScope, [NotNull] IShellLocks locks, Lifetime lifetime)
        {
            solution.Configuration.Advise(lifetime, configuration =>
            {
                // A null configuration creates nothing, and the task is not awaited, so the
                // handler returns at once.
                if (configuration != null)
                    locks.StartBackgroundAsync(lifetime, () => solutionScope.GetOrCreateProcessingScopeImpl(configuration.Value)).NoAwait();
            });
        }
    }
}
