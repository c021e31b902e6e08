/*
 * Adapts the queued-task pump to the IScheduler interface. Queued actions go to the main thread as
 * user requests, Run hands control to the pump with a condition that is always true, and IsActive
 * is true only on the main thread.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Threading
{
  public class DebuggerDispatcher : IScheduler  {
    private readonly Lifetime myLifetime;
    private readonly IQueuedTasks myQueuedTasks;

    public DebuggerDispatcher(Lifetime lifetime, IQueuedTasks queuedTasks) {
      myLifetime = lifetime;
      myQueuedTasks = queuedTasks;
    }

    public void Queue(System.Action action) {
      myQueuedTasks.QueueUserRequestToMainThread("socket event", action);
    }

    public void Run() { myQueuedTasks.Pump(() => true); }
    public bool IsActive => myQueuedTasks.IsMainThread();

    public bool OutOfOrderExecution { get;  }
  }
}
