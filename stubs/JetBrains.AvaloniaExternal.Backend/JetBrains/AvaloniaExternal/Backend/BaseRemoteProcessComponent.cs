// Stands in for the out-of-process UI framework's link between a UI process's frontend model and its starter.
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Backend;

public abstract class BaseRemoteProcessComponent
{
  /// <summary>A start request from the frontend starts the process on the scheduler, ending one that runs; a stop request ends it.</summary>
  protected BaseRemoteProcessComponent(IExternalProcessStarter starter, ProcessControlFlowModel processControlFlow, Lifetime lifetime,
    RdDispatcher dispatcher, IScheduler scheduler)
  {
    var processLifetimes = new SequentialLifetimes(lifetime);
    processControlFlow.Start.Advise(lifetime, ports => scheduler.Queue(() => starter.Start(processLifetimes.Next(), ports)));
    processControlFlow.Stop.Advise(lifetime, (Unit _) => processLifetimes.TerminateCurrent());
  }
}
