// Stands in for the worker library's Roslyn host thread: one thread per solution that runs the hot reload handlers in order.
using System;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Utils.Multithreading;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynHostSchedulerProvider
{
  public RoslynHostSchedulerProvider(Lifetime lifetime) => Scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "Roslyn host");

  public IScheduler Scheduler { get; }

  public void AssertRoslynHostThread()
  {
    if (!Scheduler.IsActive) throw new InvalidOperationException("Not on the Roslyn host thread");
  }
}
