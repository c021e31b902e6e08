// Stands in for the UI host core's scheduler of a UI process's protocol: runs queued actions one by one on a thread of its own.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.AvaloniaExternal.Core
{
  public sealed class ExternalScheduler : IScheduler
  {
    private readonly IScheduler myScheduler;

    public ExternalScheduler(Lifetime lifetime, string name) => myScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, name);

    public bool IsActive => myScheduler.IsActive;

    public bool OutOfOrderExecution => false;

    public void Queue(Action action) => myScheduler.Queue(action);
  }
}
