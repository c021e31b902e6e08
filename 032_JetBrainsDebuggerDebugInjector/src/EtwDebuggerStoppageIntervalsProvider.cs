/*
 * Turns debugger IPC start and stop events into stoppage intervals and tracks how far the event
 * stream lags behind real time. Start connects a signal to ProcessEvent and hands it to
 * EtwEventsProvider, which fires events from a background task. Each event first feeds the lag
 * estimator. A start event then opens an interval and a stop event closes one, keyed by the
 * event's activity id. GetDelay reports the estimated 90th percentile of that lag.
 */
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.Worker;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using JetBrains.Util.Maths;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.DebugTime.Models;
using Mono.Debugging.Debugee;
using Mono.Debugging.Win32;

namespace JetBrains.Debugger.DebugInjector;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class EtwDebuggerStoppageIntervalsProvider : DebugIntervalsProvider
{
  private IDebuggerSession mySession;
  private readonly EtwEventsProvider myEtwEventsProvider;
  private readonly DelayCalculator myDelayCalculator;

  public EtwDebuggerStoppageIntervalsProvider(IDebuggerSession session, IDebuggerWorkerOptions options)
  {
    mySession = session;
    myEtwEventsProvider = new EtwEventsProvider(mySession, options);
    myDelayCalculator = new DelayCalculator();
  }

  public override void Start(Lifetime lifetime)
  {
    if (CausesDegradedPerformance())
    {
      // Off macOS, a debuggee that may run .NET 9 or later starts processing only once this option
      // turns true, under the lifetime WhenTrue supplies.
      mySession.Options.ForceEventPipesForTimeBetweenDebuggerStops.WhenTrue(lifetime, StartProcessing);
    }
    else
    {
      StartProcessing(lifetime);
    }
  }

  public override TimeSpan GetDelay()
  {
    return myDelayCalculator.GetDelay();
  }

  private bool CausesDegradedPerformance()
  {
    if (JetBrains.Util.PlatformUtil.RuntimePlatform == JetBrains.HabitatDetector.JetPlatform.MacOsX) return false;
    // An Unknown answer also counts as degraded, because only No returns false.
    return mySession.DebugeeRuntime.IsDotNetCoreAtLeast(9) != TriState.No;
  }

  private void StartProcessing(Lifetime lifetime)
  {
    Signal<DebuggerEvent> signal = new Signal<DebuggerEvent>();
    // The handler is advised before the provider starts, so events fired early are not lost.
    signal.Advise(lifetime, this.ProcessEvent);
    myEtwEventsProvider.Start(lifetime, signal);
  }

  private void ProcessEvent(DebuggerEvent debuggerEvent)
  {
    // Lag is recorded for every event, including types the switch below ignores.
    myDelayCalculator.Process(debuggerEvent);
    switch (debuggerEvent.Type)
    {
      case EventId.DebugIPCEvent_StartId23:
        OnDebugIpcStart(debuggerEvent);
        break;
      case EventId.DebugIPCEvent_StopId24:
        OnDebugIpcStop(debuggerEvent);
        break;
    }
  }

  private void OnDebugIpcStart(DebuggerEvent debuggerEvent)
  {
    OpenInterval(ToIntervalBorder(debuggerEvent));
  }

  private void OnDebugIpcStop(DebuggerEvent debuggerEvent)
  {
    CloseInterval(ToIntervalBorder(debuggerEvent));
  }

  private static IntervalBorder ToIntervalBorder(DebuggerEvent debuggerEvent)
  {
    // A start and a stop with the same activity id give the same IntervalId, so the stop closes
    // the interval the start opened.
    return new IntervalBorder(new IntervalId(GetGuid(debuggerEvent), DebugIntervalType.StoppageEtw), (long)debuggerEvent.Timestamp);
  }

  private static Guid GetGuid(DebuggerEvent debuggerEvent)
  {
    if (debuggerEvent.ActivityID == Guid.Empty)
    {
      // With no activity id, the Guid is built from the thread id plus fixed constants, so a start
      // and a stop on the same thread pair up.
      return new Guid(debuggerEvent.ThreadID, 1, 5, 45, 23, 23, 3, 5, 5, 4, 5);
    }
    return debuggerEvent.ActivityID;
  }

  private class DelayCalculator
  {
    public void Process(DebuggerEvent debuggerEvent)
    {
      long ticks = Stopwatch.GetTimestamp();
      // For example, an event tick of 1,000,000 read when the timestamp is 1,050,000 records a lag
      // of 50,000 ticks.
      long delay = ticks - (long)debuggerEvent.Timestamp;
      AddValue(delay);
    }

    public TimeSpan GetDelay()
    {
      double? quantile = GetQuantile();
      if (!quantile.HasValue)
      {
        return TimeSpan.Zero;
      }
      // The quantile is in the same ticks as the recorded lag and is converted to milliseconds
      // through QpcTicksToMs.
      return TimeSpan.FromMilliseconds(Mono.Debugging.Utils.QpcUtils.QpcTicksToMs((long)quantile.Value));
    }

    private void AddValue(long value)
    {
      // Events arrive from the background reading task while GetDelay may read concurrently, so
      // every update takes the write lock.
      using (myLock.UsingWriteLock())
      {
        myQuantileEstimator.AddValue(value);
      }
    }

    private double? GetQuantile()
    {
      using (myLock.UsingReadLock())
      {
        if (myQuantileEstimator.IsEmpty)
        {
          // Before any event has arrived, the delay is TimeSpan.Zero rather than an estimate.
          return null;
        }
        return myQuantileEstimator.GetQuantile();
      }
    }

    /// <summary>
    /// Estimates the 0.9 quantile of the lag in ticks as values stream in.
    /// </summary>
    private readonly P2QuantileEstimator myQuantileEstimator = new P2QuantileEstimator(0.9);
    private readonly ReaderWriterLockSlim myLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
  }
}
