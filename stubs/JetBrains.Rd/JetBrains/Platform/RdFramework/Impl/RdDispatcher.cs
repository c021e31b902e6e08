// Stands in for the IDE's protocol dispatcher: the one thread on which the protocol models are changed.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Platform.RdFramework.Impl
{
  public class RdDispatcher : IScheduler
  {
    private readonly SingleThreadScheduler myThread;

    public RdDispatcher(Lifetime lifetime) => myThread = SingleThreadScheduler.RunOnSeparateThread(lifetime, "RdDispatcher");

    public bool IsActive => myThread.IsActive;

    public bool OutOfOrderExecution => false;

    public void Queue(Action action) => myThread.Queue(action);
  }
}
