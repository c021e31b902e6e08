/*
 * Registers a per-solution component that controls the remote profiler process. It wires the
 * process starter and the ProcessControlFlow model taken from
 * DotMemoryProcessControlFlowModelExtContainer into the base class.
 */
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Platform.Ide;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
    [SolutionComponent]
    public sealed class DotMemoryComponent : BaseRemoteProcessComponent
    {
        /// <summary>
        /// SynchronousScheduler.Instance is passed to the base as the scheduler, alongside the RD
        /// dispatcher and the solution lifetime.
        /// </summary>
        public DotMemoryComponent(IExternalProcessStarter externalProcessStarter, Lifetime lifetime, DotMemoryProcessControlFlowModelExtContainer processControlFlowModelExtContainer, RdDispatcher dispatcher)
            : base(externalProcessStarter, processControlFlowModelExtContainer.ProcessControlFlow, lifetime, dispatcher, SynchronousScheduler.Instance)
        {
        }
    }
}
