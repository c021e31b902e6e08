/*
 * Wraps deferred work tied to one debuggee thread so that ThreadsPostponedTasksManager can queue
 * it and run it later. FromRuntimeEvent turns a runtime callback and its handler into such a task.
 * It records the callback's thread, its name for logging, and whether the callback kind may stop
 * the debuggee. The wrapped delegate's result is derived from the event's Continue flag after the
 * handler runs.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Diagnostics;

namespace Mono.Debugging.Win32.RuntimeEventProcessing.PostponedTasks
{
  public class PostponedTask
  {
    /// <summary>
    /// Captured from the descriptor so the manager can re-check whether this thread is still
    /// suspended before running the task.
    /// </summary>
    public readonly ICorDebugThread CorDebugThread;
    public readonly uint ThreadId;

    public PostponedTask([NotNull] string taskName, CorEventArgs.ThreadDescriptor threadDescriptor, Func<bool> task, PostponedTaskPriority priority, bool isStopTaskPossibly)
    {
      CorDebugThread = threadDescriptor.Thread;
      ThreadId = threadDescriptor.Id;
      TaskName = taskName;
      Task = task;
      Priority = priority;
      IsStopTaskPossibly = isStopTaskPossibly;
    }

    [NotNull]
    public string TaskName { get; }
    // it should return bool if task should break execution of other tasks
    public Func<bool> Task { get; }
    public PostponedTaskPriority Priority { get; }
    /// <summary>
    /// True for callback kinds that can end in a stop; the manager holds such tasks back while the
    /// session is not running.
    /// </summary>
    public bool IsStopTaskPossibly { get; }

    public static PostponedTask FromRuntimeEvent<TArgs>(TArgs args, Action<TArgs> action, PostponedTaskPriority priority) where TArgs : CorEventArgs
    {
      // A postponed task must know its thread, so events without ThreadInfo cannot be turned into
      // one.
      var threadDescriptor = args.ThreadInfo.NotNull("ThreadInfo should be set to create PostponedTask");
      var debugEventName = args.CallbackType.ToString();

      var isStopTaskPossibly = CouldBeBreakEvent(args.CallbackType);
      bool HandleCallback()
      {
        // Invoke event handler to mark whether continue needed
        args.Continue = true;
        // The handler clears Continue to request a stop; for example, a breakpoint handler that
        // sets Continue to false makes this return true, which ends the manager's current pass.
        action(args);
        var shouldBreak = !args.Continue;
        return shouldBreak;
      }
      return new PostponedTask(debugEventName, threadDescriptor, HandleCallback, priority, isStopTaskPossibly);
    }

    /// <summary>
    /// Seven callback kinds (break, step complete, breakpoint, the three exception kinds and
    /// assembly load) count as possible stops. Every other listed kind does not, and any unlisted
    /// kind throws, so FromRuntimeEvent fails for it.
    /// </summary>
    private static bool CouldBeBreakEvent(ManagedCallbackType callbackType)
    {
      switch (callbackType)
      {
        case ManagedCallbackType.OnBreak:
        case ManagedCallbackType.OnStepComplete:
        case ManagedCallbackType.OnBreakpoint:
        case ManagedCallbackType.OnException:
        case ManagedCallbackType.OnExceptionUnhandled:
        case ManagedCallbackType.OnException2:
        case ManagedCallbackType.OnAssemblyLoad:
          return true;
        case ManagedCallbackType.OnCreateProcess:
        case ManagedCallbackType.OnProcessExit:
        case ManagedCallbackType.OnCreateThread:
        case ManagedCallbackType.OnThreadExit:
        case ManagedCallbackType.OnCreateAppDomain:
        case ManagedCallbackType.OnAppDomainExit:
        case ManagedCallbackType.OnModuleLoad:
        case ManagedCallbackType.OnModuleUnload:
        case ManagedCallbackType.OnUpdateModuleSymbols:
        case ManagedCallbackType.OnEval:
        case ManagedCallbackType.OnEvalComplete:
        case ManagedCallbackType.OnEvalException:
        case ManagedCallbackType.OnNoOtherThreadsDoingEval:
        case ManagedCallbackType.OnLogMessage:
        case ManagedCallbackType.OnClassLoad:
        case ManagedCallbackType.OnClassUnload:
        case ManagedCallbackType.OnFunctionRemap:
        case ManagedCallbackType.OnException2CallbackWrapper:
        case ManagedCallbackType.OnAssemblyUnload:
        case ManagedCallbackType.OnExceptionHookCallbackWrapper:
        case ManagedCallbackType.OnPauseRequestContinue:
        case ManagedCallbackType.OnThreadNameChange:
        case ManagedCallbackType.OnFrameIpChange:
        case ManagedCallbackType.OnStopMethod:
        case ManagedCallbackType.OnHandleThreadDestroyed:
        case ManagedCallbackType.OnMonoRuntimeShutdownRequested:
        case ManagedCallbackType.OnMonoRuntimeReady:
        case ManagedCallbackType.OnMonoRuntimeInitError:
          return false;
        default:
          throw new ArgumentOutOfRangeException(nameof(callbackType), callbackType, null);
      }
    }
  }
}
