/*
 * Runs work on one designated main thread, fed by two queues: one for runtime events and one for
 * user requests. Any thread enqueues a task and releases the matching semaphore, so each
 * semaphore's count tracks how many items its queue holds. The main thread takes items by
 * consuming one semaphore count and then dequeuing one item. ProcessDebuggerTask runs each item,
 * logs any exception instead of rethrowing it, and keeps a stack of the running tasks so
 * PrintCurrentPrimaryTask can report the innermost one. IsMainThread compares the current thread
 * with the thread captured at construction.
 */
using System;
using JetBrains.Application.Logging;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Mono.Debugging.Threading
{
  public partial class QueuedTasks : IQueuedTasks, IQueueProperties
  {
    private readonly Lifetime myLifetime;
    private readonly Thread myMainThread;
    private readonly ILogger myLogger;
    /// <summary>
    /// Each queue is paired with a semaphore that starts at zero and gains one count per enqueued
    /// item.
    /// </summary>
    private readonly ConcurrentQueue<QueuedDebuggerTask> myRuntimeEventsQueue;
    private readonly SemaphoreSlim myRuntimeSemaphore;
    private readonly ConcurrentQueue<QueuedDebuggerTask> myUserRequestsQueue;
    private readonly SemaphoreSlim myUserSemaphore;
    private readonly WaitHandle[] myHandles;

    /// <summary>
    /// Makes the constructing thread the main thread, so this overload must be called on the thread
    /// that will pump.
    /// </summary>
    public QueuedTasks(Lifetime lifetime, ILogger logger) : this(Thread.CurrentThread, lifetime, logger) { }

    public QueuedTasks(Thread mainThread, Lifetime lifetime, ILogger logger) {
      myLifetime = lifetime;
      myMainThread = mainThread;
      myLogger = logger;
      myUserRequestsQueue = new ConcurrentQueue<QueuedDebuggerTask>();
      myRuntimeEventsQueue = new ConcurrentQueue<QueuedDebuggerTask>();
      myRuntimeSemaphore = new SemaphoreSlim(0);
      myUserSemaphore = new SemaphoreSlim(0);
      // The order of these handles matters: ProcessSignaledQueue treats signaled index 0 as the
      // runtime queue and index 1 as the user queue.
      myHandles = new[] { myRuntimeSemaphore.AvailableWaitHandle, myUserSemaphore.AvailableWaitHandle };
    }

    public void QueueUserRequestToMainThread(string description, System.Action action) {
      var task = new QueuedDebuggerTask(action, description, QueuedDebuggerTaskType.UserRequest);
      myLogger.WhenTrace()?.Log("Added UserRequest " + task.Description);
      myUserRequestsQueue.Enqueue(task);
      // The release comes after the enqueue, so a consumer that gets a semaphore count finds the
      // item already in the queue.
      myUserSemaphore.Release();
    }

    public void QueueRuntimeEventToMainThread(string description, System.Action action) {
      var task = new QueuedDebuggerTask(action, description, QueuedDebuggerTaskType.RuntimeEvent);
      myLogger.WhenTrace()?.Log("Added RuntimeEvent " + task.Description);
      myRuntimeEventsQueue.Enqueue(task);
      myRuntimeSemaphore.Release();
    }

    /// <summary>
    /// Works out the wait time left in milliseconds and whether to keep waiting. An infinite
    /// request, or one over int.MaxValue milliseconds, gives -1 and true. With 500 ms requested and
    /// 200 ms elapsed the result is 300 and true; with 600 ms elapsed it is -100 and false.
    /// </summary>
    protected static bool ContinueWithTimeout(TimeSpan requestedTimeout, TimeSpan elapsed, out int resultTimeout) {
      if (requestedTimeout == Timeout.InfiniteTimeSpan || requestedTimeout.TotalMilliseconds > int.MaxValue) {
        resultTimeout = (int)Timeout.InfiniteTimeSpan.TotalMilliseconds;
        return true;
      }

      resultTimeout = (int)(requestedTimeout - elapsed).TotalMilliseconds;
      return resultTimeout > 0;
    }

    /// <summary>
    /// Uses an infinite timeout and accepts both task types.
    /// </summary>
    public bool Pump(Func<bool> condition) {
      return Pump(condition, Timeout.InfiniteTimeSpan, QueuedDebuggerTaskType.UserRequest | QueuedDebuggerTaskType.RuntimeEvent);
    }

    /// <summary>
    /// An exception thrown by the action is logged with the current stack trace and does not reach
    /// the pump. The finally block pops the entry pushed for this task, so a nested task's entry
    /// never outlives that task.
    /// </summary>
    private void ProcessDebuggerTask(in QueuedDebuggerTask item) {
      try {
        myLogger.WhenTrace()?.Log($"{item.Type} {item.Description} action start");
        myTasks.Push((item.Description, item.Type));
        item.Action();
        myLogger.WhenTrace()?.Log($"{item.Type} {item.Description} action finish");
      } catch (Exception exception) {
        myLogger.Error(exception, $"Exception on processing action {StackTraceUtil.CaptureStackTrace(0)}");
      } finally {
        myTasks.TryPop(out _);
      }
    }

    /// <summary>
    /// Drains only the runtime queue, without blocking, and returns whether at least one item ran.
    /// Items queued by the actions it runs are also picked up, because each loop pass rechecks the
    /// semaphore.
    /// </summary>
    public bool MakeRunTimeQueueEmpty() {
      AssertMainThread();
      var itemProcessed = false;

      // Wait(0) takes one count without blocking and returns false once the count is zero, so
      // there is one dequeue per released item.
      while (myRuntimeSemaphore.Wait(0)) {
        myRuntimeEventsQueue.TryDequeue(out var item);
        itemProcessed = true;

        ProcessDebuggerTask(in item);
      }

      return itemProcessed;
    }

    /// <summary>
    /// A call from another thread is only logged as an error and does not throw. The thread names
    /// are added only when the current thread has a name.
    /// </summary>
    public void AssertMainThread() {
      if (IsMainThread()) return;

      var message = "Main thread assertions failed.";
      if (Thread.CurrentThread.Name != null) {
        message += $" Current thread {Thread.CurrentThread.Name}, but main is {myMainThread.Name}.";
      }

      myLogger.Error(message);
    }

    public bool IsMainThread() {
      return Thread.CurrentThread.Equals(myMainThread);
    }

    /// <summary>
    /// On the main thread the action runs at once, synchronously. Elsewhere, if both flags are set,
    /// the runtime-event queue takes precedence.
    /// </summary>
    public void InvokeOrQueue(string description, System.Action action, QueuedDebuggerTaskType type) {
      if (IsMainThread()) {
        action();
      }else if ((type & QueuedDebuggerTaskType.RuntimeEvent) != 0) {
        QueueRuntimeEventToMainThread(description, action);
      }else if ((type & QueuedDebuggerTaskType.UserRequest) != 0) {
        QueueUserRequestToMainThread(description, action);
      }
    }

    /// <summary>
    /// A stack because tasks can nest: an action that pumps queues runs further tasks inside
    /// itself, and the top of the stack is the innermost one.
    /// </summary>
    readonly ConcurrentStack<(string, QueuedDebuggerTaskType)> myTasks = new ConcurrentStack<(string, QueuedDebuggerTaskType)>();
    public string PrintCurrentPrimaryTask() {
      if (!myTasks.TryPeek(out var task))
        return "<Unknown>";
      return $"{task.Item2} {task.Item1}";
    }

    public string PrintQueueStats() {
      return $" Runtime QueueSize={myRuntimeEventsQueue.Count}, User QueueSize={myUserRequestsQueue.Count}";
    }

    /// <summary>
    /// The index is a position in myHandles, or WaitHandle.WaitTimeout, which returns false without
    /// running anything. Any other value throws.
    /// </summary>
    private bool ProcessSignaledQueue(int index) {
      QueuedDebuggerTask item;
      switch (index) {
        case 0:
          // Consumes the count that matches the item about to be dequeued, which keeps the
          // semaphore and queue sizes in step.
          myRuntimeSemaphore.Wait(0);
          myRuntimeEventsQueue.TryDequeue(out item);
          break;
        case 1:
          myUserSemaphore.Wait(0);
          myUserRequestsQueue.TryDequeue(out item);
          break;
        case WaitHandle.WaitTimeout:
          return false;
        default:
          throw new ArgumentOutOfRangeException();
      }

      ProcessDebuggerTask(in item);
      return true;
    }

    /// <summary>
    /// Immutable record of one queued action, with the description and type used for logging and
    /// for the task stack.
    /// </summary>
    private readonly struct QueuedDebuggerTask {
      public QueuedDebuggerTask(System.Action action, string description, QueuedDebuggerTaskType type) {
        Description = description;
        Action = action;
        Type = type;
      }

      public string Description { get; }
      public QueuedDebuggerTaskType Type { get; }
      public System.Action Action { get; }
    }
  }
}
