using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Diagnostics;
using Mono.Debugging.Win32.RuntimeEventProcessing.PostponedTasks;
using Mono.Debugging.Win32.Threads;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  /// <summary>
  /// Runs a handler for a runtime event, unless its thread is held by the debugger or already has
  /// queued events, in which case the event is queued for replay at the next continue.
  /// </summary>
  public class HandledRuntimeTask<TArg> : RuntimeTask<TArg> where TArg : CorEventArgs
  {
    private readonly ThreadsPostponedTasksManager myThreadsPostponedTasksManager;
    private readonly Action<TArg> myAction;
    private readonly ILogger myLogger;

    public HandledRuntimeTask(CorDebuggerSession session, ThreadsPostponedTasksManager threadsPostponedTasksManager, Action<TArg> action, TArg arg) : base(session, arg)
    {
      myThreadsPostponedTasksManager = threadsPostponedTasksManager;
      myAction = action;
      myLogger = Logger.GetLogger<RuntimeTask<TArg>>();
    }

    protected override void DoRun()
    {
      myLogger.Trace($"Callback {myArg.CallbackType} received");
      try
      {
        // Checking for queued events as well as suspension keeps a thread's events in arrival
        // order: a newer event never runs ahead of an older postponed one.
        if (myArg.ThreadInfo is { } threadDescriptor && (ThreadsManager.IsThreadSuspendedWithRefresh(CorThread.Create(threadDescriptor.Thread), threadDescriptor.Id) || HasPostponedEvents(threadDescriptor.Id)))
        {
          // Event could be generated regardless of the fact that the thread is suspended.
          // Because we do Win32Process.RefreshThreads infinitely, the thread is suspended only for some time while debugger control flow is on the thread.
          // So we need to repost this event to new control flow.
          PostponeTask(myAction, myArg, PostponedTaskPriority.Normal);
          // The process must keep running, because the queued handler decides about breaking only
          // when it is replayed.
          myArg.Continue = true;
        }
        else
        {
          myAction(myArg);
        }
      }
      // Process could be terminated just between our check and callback processing,
      // we ignore this COM exceptions, because they are expected.
      catch (COMException exception) when (exception.HResult == unchecked((int)0x80131301))
      {
        myLogger.Trace($"Failed to process runtime event: {myArg.CallbackType}, because process is terminated");
      }
      // We shouldn't let the application exit on exceptions,
      // even COM exceptions we should ignore some of them, not all of them, but if the session is already terminated
      // it's fine to eat this exception
      catch (Exception exception) when (mySession.HasExited)
      {
        myLogger.Warn(exception, $"Failed to process runtime event: {myArg.CallbackType}. But session is terminated");
      }
      finally
      {
        // Runs on every path, including swallowed exceptions, so the debuggee is not left stopped
        // after a failed handler.
        ContinueIfNecessary();
        if (myLogger.IsTraceEnabled())
          myLogger.Trace($"Process Callback {myArg.CallbackType} finished");
      }
    }

    private void PostponeTask<TArgs>(Action<TArgs> action, TArgs args,
      PostponedTaskPriority priority) where TArgs : CorEventArgs
    {
      myLogger.Info($"Received event '{args.CallbackType}', but thread {args.ThreadInfo?.Id} is suspended, postpone this event");
      var task = PostponedTask.FromRuntimeEvent(args, action, priority);
      myThreadsPostponedTasksManager.AddTask(task);
    }

    /// <summary>
    /// Queued events with Highest priority are ignored here, so they never force later events to be
    /// postponed.
    /// </summary>
    private bool HasPostponedEvents(uint threadId)
    {
      return myThreadsPostponedTasksManager.HasPostponedEvents(threadId);
    }
  }
}
