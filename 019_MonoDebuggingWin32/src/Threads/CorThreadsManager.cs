/*
 * Tracks and drives the execution state of the debugged process's threads: pausing, continuing all
 * threads or one, and freezing single threads so they stay suspended across continues. Frozen
 * threads are kept in a synchronized set. Every path that sets all threads running suspends each
 * member of that set again afterwards. The set drops a thread when the runtime reports that it
 * exited. A viewable property records whether the process is paused or running, along with a
 * timestamp, as a DebugProcessState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Collections.Synchronized;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Win32.RuntimeEventProcessing;
using Mono.Debugging.Win32.Utils;
using ThreadState = System.Threading.ThreadState;

namespace Mono.Debugging.Win32.Threads
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorThreadsManager : ThreadsManager<ICorThread>
  {
    [NotNull]
    private static readonly ILogger ourLogger = Logger.GetLogger<CorThreadsManager>();
    [NotNull]
    private readonly CorDebuggerSession mySession;

    /// <summary>
    /// Set to Paused by Pause and RuntimeEvent, and to Running by DoContinue, but only once the
    /// process reports that it is running.
    /// </summary>
    [NotNull, ItemNotNull]
    private readonly ViewableProperty<DebugProcessState> myProcessState = new ViewableProperty<DebugProcessState>();
    /// <summary>
    /// Lookups rely on CorThread equality by wrapped thread, so a wrapper created at any time finds
    /// the same entry.
    /// </summary>
    [NotNull]
    private readonly SynchronizedSet<ICorThread> myFrozenThreads = new SynchronizedSet<ICorThread>();

    public IReadonlyProperty<DebugProcessState> ProcessState => myProcessState;

    public CorThreadsManager(Lifetime lifetime, IThreadShimsFactory<ICorThread> threadShimsFactory,
      CorDebuggerSession session, CorRuntimeEventProcessor runtimeEventProcessor)
      : base(threadShimsFactory, session)
    {
      mySession = session;
      runtimeEventProcessor.OnThreadExited.Advise(lifetime, args =>
      {
        // A new wrapper is made for the exited thread; removal still works because equality
        // compares the wrapped objects, and for a thread that was never frozen it just returns
        // false.
        var isFound = myFrozenThreads.Remove(CorThread.Create(args.Thread));
        ourLogger.WhenTrace()?.Log($"Removing thread {args.Thread} from frozen set, found?: {isFound}");
      });
    }

    public override ThreadState GetThreadState(ICorThread thread)
    {
      var corUserState = thread.CorDebugThread.GetUserState();
      // ThreadState.Running is zero, so each matching user-state flag is ORed in: background plus
      // wait-sleep-join gives Background | WaitSleepJoin, while no flags gives Running.
      var userState = ThreadState.Running;

      if (corUserState.Has(CorDebugUserState.USER_STOP_REQUESTED))
        userState |= ThreadState.StopRequested;

      if (corUserState.Has(CorDebugUserState.USER_SUSPEND_REQUESTED))
        userState |= ThreadState.SuspendRequested;

      if (corUserState.Has(CorDebugUserState.USER_BACKGROUND))
        userState |= ThreadState.Background;

      if (corUserState.Has(CorDebugUserState.USER_UNSTARTED))
        userState |= ThreadState.Unstarted;

      if (corUserState.Has(CorDebugUserState.USER_STOPPED))
        userState |= ThreadState.Stopped;

      if (corUserState.Has(CorDebugUserState.USER_WAIT_SLEEP_JOIN))
        userState |= ThreadState.WaitSleepJoin;

      if (corUserState.Has(CorDebugUserState.USER_SUSPENDED))
        userState |= ThreadState.Suspended;

      return userState;
    }

    public override bool CanFreezeThreads() => true;

    protected override IReadOnlyList<ICorThread> GetEngineThreads() =>
      mySession.CorProcess.GetThreads().Select(CorThread.Create).ToList();

    public void RuntimeEvent(long time) =>
      myProcessState.Value = DebugProcessState.Paused(time);

    public override void Pause()
    {
      ourLogger.WhenTrace()?.Log("Before Pause");
      mySession.CorProcess.Stop(0).AssertSucceeded("process.Stop ()");
      ourLogger.WhenTrace()?.Log("After Pause");
      myProcessState.Value = DebugProcessState.Paused(Stopwatch.GetTimestamp());
    }

    protected override void ContinueSingleThread(IThread<ICorThread> threadToResume)
    {
      ourLogger.WhenTrace()?.Log(
        $"{nameof(ContinueSingleThread)}: {threadToResume.Id}, frozen threads: {FrozenThreadIds()}");

      // Suspends every thread except the one to resume, so only that thread runs after the
      // continue below.
      mySession.CorProcess
        .SetAllThreadsDebugState(CorDebugThreadState.THREAD_SUSPEND, threadToResume.Thread.CorDebugThread)
        .AssertSucceeded("process.SetAllThreadsDebugState (CorDebugThreadState.THREAD_SUSPEND)");

      DoContinue();
    }

    protected override void ContinueAllThreads()
    {
      ourLogger.WhenTrace()?.Log("ContinueAllThreads, frozen threads: " + FrozenThreadIds());
      // Setting all threads to run also releases the frozen ones, so each is suspended again
      // afterwards, and failures there are not asserted.
      mySession.CorProcess.SetAllThreadsDebugState(CorDebugThreadState.THREAD_RUN, null)
        .AssertSucceeded("process.SetAllThreadsDebugState (CorDebugThreadState.THREAD_RUN)");
      foreach (var frozenThread in myFrozenThreads)
      {
        SetThreadDebugState(frozenThread, CorDebugThreadState.THREAD_SUSPEND, false);
      }

      DoContinue();
    }

    /// <summary>
    /// Sorted thread ids joined with commas, used only in trace messages.
    /// </summary>
    private string FrozenThreadIds() =>
      string.Join(", ", myFrozenThreads.Select(t => t.ThreadId).OrderBy()).QuoteIfNeeded();

    protected override void Continue()
    {
      ourLogger.WhenTrace()?.Log("Continue");
      DoContinue();
    }

    private void DoContinue()
    {
      ourLogger.WhenTrace()?.Log("Before DoContinue");
      mySession.CorProcess.Continue(0).AssertSucceeded("process.Continue ()");
      ourLogger.WhenTrace()?.Log("After DoContinue");
      // If the process is not running after Continue, the state is left as it was rather than
      // marked as running.
      if (mySession.CorProcess.IsRunning())
      {
        myProcessState.Value = DebugProcessState.Running(Stopwatch.GetTimestamp());
      }
    }

    public override bool IsFrozen(IThread<ICorThread> thread) =>
      myFrozenThreads.Contains(thread.Thread);

    public override void SetFrozen(IThread<ICorThread> thread, bool isFrozen)
    {
      SetFrozen(thread.Thread, isFrozen);
    }

    private void SetFrozen(ICorThread thread, bool isFrozen)
    {
      ourLogger.WhenTrace()?.Log($"{nameof(SetFrozen)}: {thread.ThreadId}, {isFrozen}");
      if (isFrozen)
      {
        // Add and Remove return true only on a real change, so freezing an already frozen thread
        // or thawing an unfrozen one sets no debug state.
        if (myFrozenThreads.Add(thread))
        {
          SetThreadDebugState(thread, CorDebugThreadState.THREAD_SUSPEND, assert: true);
        }
      }
      else
      {
        if (myFrozenThreads.Remove(thread))
        {
          SetThreadDebugState(thread, CorDebugThreadState.THREAD_RUN, assert: true);
        }
      }
    }

    private void SetThreadDebugState(ICorThread thread, CorDebugThreadState corDebugThreadState, bool assert)
    {
      // Threads whose user state includes Stopped are skipped entirely: no debug state is set and
      // nothing is asserted.
      var state = GetThreadState(thread);

      if (state.HasFlag(ThreadState.Stopped))
      {
        return;
      }

      var hr = thread.SetDebugState(corDebugThreadState);

      // The result is compared as unsigned. With assert false, every failure is ignored; with
      // assert true, every failure except this code is asserted.
      const uint exceptionAllowedOnThread = 0x8013132D;

      // We don't track exited threads, which might throw this exception.
      if (assert && unchecked((uint) hr) != exceptionAllowedOnThread)
      {
        hr.AssertSucceeded($"thread.SetDebugState({corDebugThreadState}) failed for thread: {thread.ThreadId}, " +
                           $"debugState: {thread.GetDebugState()}, " +
                           $"userState: {state}");
      }
    }

    public override void SetOtherThreadsToRunState(ICorThread thread)
    {
      ourLogger.WhenTrace()
        ?.Log($"{nameof(SetOtherThreadsToRunState)}, except: {thread.ThreadId}, frozen threads: {FrozenThreadIds()}");

      // Runs every thread except the given one, then suspends the frozen threads again, since
      // THREAD_RUN for all would otherwise release them.
      mySession.CorProcess
        .SetAllThreadsDebugState(CorDebugThreadState.THREAD_RUN, thread.CorDebugThread)
        .AssertSucceeded(
          $"{nameof(mySession)}.{nameof(mySession.CorProcess)}.{nameof(mySession.CorProcess.SetAllThreadsDebugState)}" +
          $"({nameof(CorDebugThreadState)}.{nameof(CorDebugThreadState.THREAD_RUN)}, {nameof(thread)})");

      foreach (var frozenThread in myFrozenThreads)
      {
        SetThreadDebugState(frozenThread, CorDebugThreadState.THREAD_SUSPEND, false);
      }
    }

    /// <summary>
    /// Judges suspension by debug state alone, so a thread suspended only in user state reports
    /// false.
    /// </summary>
    public override bool IsThreadSuspended(ICorThread thread) =>
      thread.GetDebugState() == CorDebugThreadState.THREAD_SUSPEND;
  }

  /// <summary>
  /// Pairs a running flag with a timestamp; equality and hashing use only IsRunning, so Paused(5)
  /// equals Paused(9).
  /// </summary>
  public readonly struct DebugProcessState : IEquatable<DebugProcessState>
  {
    public bool IsRunning { get; }
    public long Timestamp { get; }

    private DebugProcessState(bool isRunning, long timestamp)
    {
      IsRunning = isRunning;
      Timestamp = timestamp;
    }

    public static DebugProcessState Running(long timestamp) => new DebugProcessState(true, timestamp);
    public static DebugProcessState Paused(long timestamp) => new DebugProcessState(false, timestamp);

    public bool Equals(DebugProcessState other) =>
      IsRunning == other.IsRunning;

    public override bool Equals(object obj) =>
      obj is DebugProcessState state && Equals(state);

    public override int GetHashCode() => IsRunning.GetHashCode();
    public static bool operator ==(DebugProcessState left, DebugProcessState right) => left.Equals(right);
    public static bool operator !=(DebugProcessState left, DebugProcessState right) => !left.Equals(right);
  }
}
