/*
 * Holds runtime events that arrived while their thread was suspended and replays them when the
 * debugger is about to continue. AddTask appends each task to the main queue and also indexes it
 * by thread id, which lets HasPostponedEvents tell whether a thread already has queued work.
 * InterceptContinue must run on the main debugger thread. It walks the queue in insertion order,
 * runs each task whose thread is no longer suspended, and returns true when one of them asks to
 * stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Win32.Threads;
using JetBrains.Diagnostics;

namespace Mono.Debugging.Win32.RuntimeEventProcessing.PostponedTasks
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class ThreadsPostponedTasksManager : IContinueHandler
  {
    private readonly ILogger myLogger;
    private readonly CorDebuggerSession mySession;
    private readonly List<PostponedTask> myPostponedTasks = new List<PostponedTask>();
    /// <summary>
    /// Per-thread view of myPostponedTasks; an entry is dropped once its last task is removed.
    /// </summary>
    private readonly Dictionary<uint, List<PostponedTask>> myPostponedTasksTracking
      = new Dictionary<uint, List<PostponedTask>>();

    [UsedImplicitly, Injected]
    internal IThreadsManager<ICorThread> ThreadsManager { get; set; }

    /// <summary>
    /// Guards against re-entry when a postponed task itself triggers a continue, for example
    /// through a runtime invoke.
    /// </summary>
    private bool myIsProcessingPostponedTasks;

    public ThreadsPostponedTasksManager(ILogger logger, CorDebuggerSession session)
    {
      myLogger = logger;
      mySession = session;
    }

    public bool HasPostponedEvents(uint threadId)
    {
      myPostponedTasksTracking.TryGetValue(threadId, out var list);
      // Highest-priority tasks are ignored here, so they do not force new events on the same
      // thread to be postponed behind them.
      var hasPostponedEvents = list != null && list.Any(task => task.Priority != PostponedTaskPriority.Highest);
      if (hasPostponedEvents)
        myLogger.Warn($"Thread {threadId} is already added to postponed events");
      return hasPostponedEvents;
    }

    public void AddTask(PostponedTask postponedTask)
    {
      myPostponedTasks.Add(postponedTask);
      AddThreadToPostponedTasksTracking(postponedTask);
    }

    // it's called for every "continue" interception except applying postponed trace events
    public bool InterceptContinue()
    {
      if (!mySession.QueuedTasks.IsMainThread())
      {
        myLogger.Error($"Continue interception shouldn't be proceeded outside of Main debugger thread");
        return false;
      }

      if (myPostponedTasks.Count == 0)
        return false;

      if (myIsProcessingPostponedTasks)
      {
        myLogger.Warn($"Call continue interception recursively, this usually indicates runtime invoke while processing postponed task");
        return false;
      }

      var appliedTasks = new List<PostponedTask>();
      try
      {
        myIsProcessingPostponedTasks = true;

        myLogger.WhenTrace()?.Log($"Processing postponed debugger tasks");
        foreach (var task in myPostponedTasks)
        {
          // Stop-capable events are held back while the session is stopped and stay queued for a
          // later continue.
          if (!mySession.IsRunning && task.IsStopTaskPossibly)
          {
            myLogger.WhenTrace()
              ?.Log($"Event {task.TaskName} on thread {task.ThreadId} is a stop event which is not allowed right now");
          }
          else if (ThreadsManager.IsThreadSuspendedWithRefresh(CorThread.Create(task.CorDebugThread), task.ThreadId))
          {
            myLogger.WhenTrace()
              ?.Log($"Event {task.TaskName} on thread {task.ThreadId} is still suspended");
          }
          else
          {
            myLogger.WhenTrace()
              ?.Log($"Event {task.TaskName} on thread {task.ThreadId} is removed from postponed tasks queue");
            appliedTasks.Add(task);
            RemoveThreadFromPostponedTasksTracking(task);

            myLogger.WhenTrace()
              ?.Log($"Processing event {task.TaskName} on thread {task.ThreadId}");
            // A true result ends the pass at once, leaving later tasks queued, and
            // InterceptContinue returns true.
            var breakDebuggerProcessing = task.Task();
            myLogger.WhenTrace()
              ?.Log($"Event {task.TaskName} should break: {breakDebuggerProcessing}");
            if (breakDebuggerProcessing)
              return true;
          }
        }
      }
      catch (Exception e)
      {
        // A failing task is logged rather than rethrown; the loop ends and false is returned.
        myLogger.Error(e);
      }
      finally
      {
        myIsProcessingPostponedTasks = false;
        // Only tasks that were actually run leave the main queue, whether the pass finished,
        // stopped early or threw.
        myPostponedTasks.RemoveRange(appliedTasks);
      }

      return false;
    }

    private void RemoveThreadFromPostponedTasksTracking(PostponedTask task)
    {
      myPostponedTasksTracking.TryGetValue(task.ThreadId, out var list);
      if (list == null)
        return;
      if (list.Count == 1)
        myPostponedTasksTracking.Remove(task.ThreadId);
      list.Remove(task);
    }

    private void AddThreadToPostponedTasksTracking(PostponedTask task)
    {
      if (!myPostponedTasksTracking.TryGetValue(task.ThreadId, out var list))
      {
        list = new List<PostponedTask>();
        myPostponedTasksTracking[task.ThreadId] = list;
      }

      list.Add(task);
    }
  }
}
