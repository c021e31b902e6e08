/*
 * Counts how many times each profiler event arrives, one long field per event kind, while the
 * given lifetime is alive. The constructor subscribes to each IClrEvents signal it counts with a
 * handler that ignores the payload and increments the matching field. When the lifetime
 * terminates, every field is written to a verbose log entry. FlushStatistics can be called at any
 * point to copy the current totals into a SessionDataStatistics record, where several fields are
 * stored under different names.
 */
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.DataCollector.Dal.Win32k;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  public class EventsCounter
  {
    /// <summary>
    /// Appears in the termination log but is not copied by FlushStatistics.
    /// </summary>
    public long EventsFinished;

    public long OnModuleLoad;
    public long OnMethodLoad;
    public long OnMethodOffsets;
    /// <summary>
    /// Counts OnAllocationTickWithCallstack events; FlushStatistics stores it as
    /// statistics.OnAllocationTick.
    /// </summary>
    public long OnCompoundAllocationTick;

    public long OnGcStart;
    public long OnGcStop;
    public long OnGcHeapStat;

    public long OnSumEventCounter;
    public long OnMeanEventCounter;

    public long OnCounterRateValuePublished;
    public long OnGaugeValuePublished;
    public long OnHistogramValuePublished;
    public long OnUpDownCounterRateValuePublished;

    public long OnCompoundCommandExecuting;
    public long OnCommandExecuted;
    public long OnCompoundConnectionOpened;
    public long OnConnectionClosed;
    public long OnCommandDataReaderDisposing;

    public long OnAspBeforeEvent;
    public long OnAfterControllerActionMethod;
    public long OnAfterHandlerMethod;
    public long OnAfterViewComponent;

    public long OnDebuggerBreak;
    public long OnDebuggerContinue;
    public long OnSessionStartInfo;

    public long OnDebugIpcStart;
    public long OnDebugIpcStop;
    public long OnDebugExceptionStart;
    public long OnDebugExceptionStop;

    public long OnMessageCheckDelay;
    public long OnInputProcessDelay;
    /// <summary>
    /// Private, so this count leaves the class only through the termination log and as
    /// statistics.OnSample.
    /// </summary>
    private long OnMainThread;
    /// <summary>
    /// Private; reaches callers only through the log and as statistics.OnCSwitch.
    /// </summary>
    private long OnSortedSampling;
    public long OnThreadReady;

    /// <summary>
    /// Every subscription is tied to lifetime, so counting stops when it terminates. No code path
    /// here decrements or resets a field, so each value is a running total since construction.
    /// </summary>
    public EventsCounter(Lifetime lifetime, IClrEvents events)
    {
      events.EventsFinished.Advise(lifetime, _ => EventsFinished++);
      events.OnModuleLoad.Advise(lifetime, _ => OnModuleLoad++);
      events.OnMethodLoad.Advise(lifetime, _ => OnMethodLoad++);
      events.OnMethodOffsets.Advise(lifetime, _ => OnMethodOffsets++);
      // The "Compound" fields take the *WithCallstack signals, so they count only the
      // callstack-carrying form of the event.
      events.OnAllocationTickWithCallstack.Advise(lifetime,
        _ => OnCompoundAllocationTick++);
      events.OnGcStart.Advise(lifetime, _ => OnGcStart++);
      events.OnGcStop.Advise(lifetime, _ => OnGcStop++);
      events.OnGcHeapStat.Advise(lifetime, _ => OnGcHeapStat++);
      events.OnSumEventCounter.Advise(lifetime,
        _ => OnSumEventCounter++);
      events.OnMeanEventCounter.Advise(lifetime,
        _ => OnMeanEventCounter++);
      events.OnCounterRateValuePublished.Advise(lifetime,
        _ => OnCounterRateValuePublished++);
      events.OnGaugeValuePublished.Advise(lifetime,
        _ => OnGaugeValuePublished++);
      events.OnHistogramValuePublished.Advise(lifetime,
        _ => OnHistogramValuePublished++);
      events.OnUpDownCounterRateValuePublished.Advise(lifetime, _ => OnUpDownCounterRateValuePublished++);
      events.OnCommandExecutingWithCallstack.Advise(lifetime,
        _ => OnCompoundCommandExecuting++);
      events.OnCommandExecuted.Advise(lifetime, _ => OnCommandExecuted++);
      events.OnConnectionOpenedWithCallstack.Advise(lifetime,
        _ => OnCompoundConnectionOpened++);
      events.OnConnectionClosed.Advise(lifetime, _ => OnConnectionClosed++);
      events.OnCommandDataReaderDisposing.Advise(lifetime,
        _ => OnCommandDataReaderDisposing++);
      events.OnAspBeforeEvent.Advise(lifetime,
        _ => OnAspBeforeEvent++);
      events.OnAfterControllerActionMethod.Advise(lifetime,
        _ => OnAfterControllerActionMethod++);
      events.OnAfterHandlerMethod.Advise(lifetime,
        _ => OnAfterHandlerMethod++);
      events.OnAfterViewComponent.Advise(lifetime,
        _ => OnAfterViewComponent++);
      events.OnDebuggerBreak.Advise(lifetime, _ => OnDebuggerBreak++);
      events.OnDebuggerContinue.Advise(lifetime,
        _ => OnDebuggerContinue++);
      events.OnMainThread.Advise(lifetime, _ => OnMainThread++);
      events.OnSortedSampling.Advise(lifetime,
        _ => OnSortedSampling++);
      events.OnThreadReady.Advise(lifetime, _ => OnThreadReady++);
      events.OnDebugIpcStart.Advise(lifetime, _ => OnDebugIpcStart++);
      events.OnDebugIpcStop.Advise(lifetime, _ => OnDebugIpcStop++);

      events.OnMessageCheckDelay.Advise(lifetime,
        _ => OnMessageCheckDelay++);
      events.OnInputProcessDelay.Advise(lifetime,
        _ => OnInputProcessDelay++);

      // Runs once, when the lifetime terminates, so the logged numbers are the final totals.
      lifetime.OnTermination(() => ourLogger.Verbose($@"
EventsFinished: {EventsFinished}
OnModuleLoad: {OnModuleLoad}
OnMethodLoad: {OnMethodLoad}
OnMethodOffsets: {OnMethodOffsets}  
OnCompoundAllocationTick: {OnCompoundAllocationTick}
OnGcStart: {OnGcStart}
OnGcStop: {OnGcStop}
OnGcHeapStat: {OnGcHeapStat}
OnSumEventCounter: {OnSumEventCounter}
OnMeanEventCounter: {OnMeanEventCounter}
OnCounterRateValuePublished: {OnCounterRateValuePublished}
OnGaugeValuePublished: {OnGaugeValuePublished}
OnHistogramValuePublished: {OnHistogramValuePublished}
OnUpDownCounterRateValuePublished: {OnUpDownCounterRateValuePublished}
OnCompoundCommandExecuting: {OnCompoundCommandExecuting}
OnCommandExecuted: {OnCommandExecuted}
OnCompoundConnectionOpened: {OnCompoundConnectionOpened}
OnConnectionClosed: {OnConnectionClosed}
OnCommandDataReaderDisposing: {OnCommandDataReaderDisposing}
OnAspBeforeEvent: {OnAspBeforeEvent}
OnAfterControllerActionMethod: {OnAfterControllerActionMethod}
OnAfterHandlerMethod: {OnAfterHandlerMethod}
OnAfterViewComponent: {OnAfterViewComponent}  
OnDebuggerBreak: {OnDebuggerBreak}
OnDebuggerContinue: {OnDebuggerContinue}  
OnSessionStartInfo: {OnSessionStartInfo}
OnDebugIpcStart: {OnDebugIpcStart}
OnDebugIpcStop: {OnDebugIpcStop}
OnDebugExceptionStart: {OnDebugExceptionStart}
OnDebugExceptionStop: {OnDebugExceptionStop}
OnMessageCheckDelay: {OnMessageCheckDelay}
OnInputProcessDelay: {OnInputProcessDelay}
OnMainThread: {OnMainThread}
OnSortedSampling: {OnSortedSampling}
OnThreadReady: {OnThreadReady}
"));
    }

    /// <summary>
    /// Assigns rather than adds, so repeated calls leave the latest totals. For example, if
    /// OnGcStart is 5 at the first flush and 8 at the second, statistics.OnGcStart ends as 8, not
    /// 13. The ref parameter lets the writes land in the caller's own statistics value.
    /// </summary>
    public void FlushStatistics(ref SessionDataStatistics statistics)
    {
      statistics.OnModuleLoad = OnModuleLoad;
      statistics.OnMethodLoad = OnMethodLoad;
      statistics.OnMethodOffsets = OnMethodOffsets;
      statistics.OnAllocationTick = OnCompoundAllocationTick;
      statistics.OnGcStart = OnGcStart;
      statistics.OnGcStop = OnGcStop;
      statistics.OnGcHeapStat = OnGcHeapStat;
      statistics.OnSumEventCounter = OnSumEventCounter;
      statistics.OnMeanEventCounter = OnMeanEventCounter;
      statistics.OnCounterRateValuePublished = OnCounterRateValuePublished;
      statistics.OnGaugeValuePublished = OnGaugeValuePublished;
      statistics.OnHistogramValuePublished = OnHistogramValuePublished;
      statistics.OnUpDownCounterRateValuePublished = OnUpDownCounterRateValuePublished;
      // The statistics names drop the "Compound" prefix, and connection fields come before command
      // fields here, unlike the constructor's order.
      statistics.OnConnectionOpened = OnCompoundConnectionOpened;
      statistics.OnConnectionClosed = OnConnectionClosed;
      statistics.OnCommandExecuting = OnCompoundCommandExecuting;
      statistics.OnCommandExecuted = OnCommandExecuted;
      statistics.OnCommandDataReaderDisposing = OnCommandDataReaderDisposing;
      statistics.OnAspBeforeEvent = OnAspBeforeEvent;
      statistics.OnAspNetCoreAfterControllerActionMethod = OnAfterControllerActionMethod;
      statistics.OnAspNetCoreAfterHandlerMethod = OnAfterHandlerMethod;
      statistics.OnAspNetCoreAfterViewComponent = OnAfterViewComponent;
      statistics.OnDebuggerBreak = OnDebuggerBreak;
      statistics.OnDebuggerContinue = OnDebuggerContinue;
      // OnMainThread feeds OnSample and OnSortedSampling feeds OnCSwitch; the names differ, so
      // keep this mapping when renaming either side.
      statistics.OnSample = OnMainThread;
      statistics.OnCSwitch = OnSortedSampling;
      statistics.OnDebugIpcStart = OnDebugIpcStart;
      statistics.OnDebugIpcStop = OnDebugIpcStop;
      statistics.OnMessageCheckDelay = OnMessageCheckDelay;
      statistics.OnInputProcessDelay = OnInputProcessDelay;
    }

    private static readonly ILogger ourLogger
      = Logger.GetLogger<EventsCounter>();
  }
}
