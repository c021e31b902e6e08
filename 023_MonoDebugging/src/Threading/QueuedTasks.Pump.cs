using System;
using System.Diagnostics;
using System.Threading;

namespace Mono.Debugging.Threading
{
  public partial class QueuedTasks
  {
    /// <summary>Each wait is cut to this, so a condition another thread changes is seen without a queued task.</summary>
    private const int MaxWaitMilliseconds = 50;

    /// <summary>
    /// Runs the queued tasks of the given kinds on the main thread until the condition holds; true when the
    /// timeout ran out first.
    /// </summary>
    public bool Pump(Func<bool> condition, TimeSpan timeout, QueuedDebuggerTaskType type = QueuedDebuggerTaskType.All)
    {
      ThrowIfNotMainThread();
      var handles = type switch
      {
        QueuedDebuggerTaskType.RuntimeEvent => new[] { myHandles[0] },
        QueuedDebuggerTaskType.UserRequest => new[] { myHandles[1] },
        _ => myHandles
      };
      var stopwatch = Stopwatch.StartNew();
      while (!condition())
      {
        if (!myLifetime.IsAlive || !ContinueWithTimeout(timeout, stopwatch.Elapsed, out var rest))
          return true;

        var wait = rest < 0 ? MaxWaitMilliseconds : Math.Min(rest, MaxWaitMilliseconds);
        var index = WaitHandle.WaitAny(handles, wait);
        // With one kind only, its handle is the only one waited on: map it back to its queue.
        if (index == 0 && type == QueuedDebuggerTaskType.UserRequest)
          index = 1;
        ProcessSignaledQueue(index);
      }
      return false;
    }

    /// <summary>Runs queued tasks as long as the next one comes within the given time, or until cancelled.</summary>
    public void PumpWhilePossible(TimeSpan waitForNextEventFor, CancellationToken cancellationToken)
    {
      ThrowIfNotMainThread();
      while (!cancellationToken.IsCancellationRequested && myLifetime.IsAlive)
      {
        if (!ProcessSignaledQueue(WaitHandle.WaitAny(myHandles, waitForNextEventFor)))
          return;
      }
    }

    private void ThrowIfNotMainThread()
    {
      if (!IsMainThread())
        throw new ThreadStateException($"Queued tasks are pumped on {myMainThread.Name ?? "the main thread"} only");
    }
  }
}
