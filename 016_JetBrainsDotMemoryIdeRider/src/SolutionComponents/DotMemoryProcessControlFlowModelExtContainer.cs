/*
 * Creates the per-solution process control-flow model extension for "JetBrains.Profilers", the
 * same process name the starter uses; DotMemoryComponent reads its ProcessControlFlow.
 */
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
    [SolutionComponent]
    public sealed class DotMemoryProcessControlFlowModelExtContainer : BaseProcessControlFlowModelExtContainer
    {
        public DotMemoryProcessControlFlowModelExtContainer([NotNull] SolutionModel solutionModel, Lifetime lifetime)
            : base("JetBrains.Profilers", solutionModel, lifetime)
        {
        }
    }
}
