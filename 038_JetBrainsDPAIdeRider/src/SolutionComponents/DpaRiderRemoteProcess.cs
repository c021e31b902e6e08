/*
 * Hands the DPA external process starter, control-flow model, main-thread lifetime, dispatcher and
 * sequential scheduler to the base remote-process component. Note that the base constructor takes
 * these in a different order from this one.
 */
using DPA.Core.Util;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Rider.Model;
using JetBrains.Util.Concurrency.Threading;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
  public sealed class DpaRiderRemoteProcess : BaseRemoteProcessComponent
  {
    public DpaRiderRemoteProcess(SequentialScheduler scheduler, DpaExternalProcessStarter processStarter,
      MainThreadLifetime lifetime, ProcessControlFlowModel processControlFlowModel, RdDispatcher dispatcher)
      : base(processStarter, processControlFlowModel, lifetime, dispatcher, scheduler)
    {
    }
  }
}
