/*
 * Offers typed signals for data collected from a process: session start and end, module and method
 * loads, allocations, GC, event counters, metrics, SQL commands and connections, ASP events,
 * debugger break and continue, threads, debug IPC and message delays. Most of them are
 * ISignalWithTimestamp, so handlers can receive a ulong timestamp with each value.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.DataCollector.Dal.Win32k;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface IClrEvents
  {
    /// <summary>
    /// A plain ISignal, so no timestamp comes with the value.
    /// </summary>
    ISignal<SessionStarted> SessionStarted { get; }
    ISimpleSignal EventsFinished { get; }

    // Used to detach DPA from process
    ISimpleSignal RundownFinished { get; }

    /// <summary>
    /// Carries a bare ulong value and no separate timestamp.
    /// </summary>
    ISignal<ulong> OnEventPipeSequencePoint { get; }

    ISignal<ModuleLoad> OnModuleLoad { get; }
    ISignal<MethodLoad> OnMethodLoad { get; }
    ISignal<MethodOffsets> OnMethodOffsets { get; }
    /// <summary>
    /// Wrapped in EventWithCallstack, so the allocation data carries a call stack along with it.
    /// </summary>
    ISignalWithTimestamp<EventWithCallstack<AllocationTick>> OnAllocationTickWithCallstack { get; }
    ISignalWithTimestamp<GcStart> OnGcStart { get; }
    ISignalWithTimestamp<GcStop> OnGcStop { get; }

    ISignalWithTimestamp<GcHeapStat> OnGcHeapStat { get; }

    /// <summary>
    /// The event-counter signals split into a sum kind and a mean kind.
    /// </summary>
    ISignalWithTimestamp<SumEventCounter> OnSumEventCounter { get; }
    ISignalWithTimestamp<MeanEventCounter> OnMeanEventCounter { get; }

    /// <summary>
    /// The metric signals come in four kinds: counter rate, gauge, histogram and up-down counter
    /// rate.
    /// </summary>
    ISignalWithTimestamp<CounterRateValuePublished> OnCounterRateValuePublished { get; }
    ISignalWithTimestamp<GaugeValuePublished> OnGaugeValuePublished { get; }
    ISignalWithTimestamp<HistogramValuePublished> OnHistogramValuePublished { get; }
    ISignalWithTimestamp<UpDownCounterRateValuePublished> OnUpDownCounterRateValuePublished { get; }

    /// <summary>
    /// The executing and connection-opened events carry call stacks, while the executed, closed and
    /// reader-disposing events do not.
    /// </summary>
    ISignalWithTimestamp<EventWithCallstack<CommandExecuting>> OnCommandExecutingWithCallstack { get; }
    ISignalWithTimestamp<CommandExecuted> OnCommandExecuted { get; }
    ISignalWithTimestamp<EventWithCallstack<ConnectionOpened>> OnConnectionOpenedWithCallstack { get; }
    ISignalWithTimestamp<ConnectionClosed> OnConnectionClosed { get; }
    ISignalWithTimestamp<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; }

    /// <summary>
    /// Timestamped ASP events: one before event and three after events, for controller action,
    /// handler and view component.
    /// </summary>
    ISignalWithTimestamp<AspBeforeEvent> OnAspBeforeEvent { get; }
    ISignalWithTimestamp<AfterControllerActionMethod> OnAfterControllerActionMethod { get; }
    ISignalWithTimestamp<AfterHandlerMethod> OnAfterHandlerMethod { get; }
    ISignalWithTimestamp<AfterViewComponent> OnAfterViewComponent { get; }

    /// <summary>
    /// Debugger break and continue are timestamped here, but IDataEventsProvider declares them as
    /// plain signals.
    /// </summary>
    ISignalWithTimestamp<DebuggerBreak> OnDebuggerBreak { get; }
    ISignalWithTimestamp<DebuggerContinue> OnDebuggerContinue { get; }

    ISignalWithTimestamp<MainThreadEvent> OnMainThread { get; }
    /// <summary>
    /// Unlike its neighbours, this is a plain ISignal with no separate timestamp.
    /// </summary>
    ISignal<SamplingInfo> OnSortedSampling { get; }
    ISignalWithTimestamp<ThreadReady> OnThreadReady { get; }

    /// <summary>
    /// Debug IPC start and stop come as a timestamped pair.
    /// </summary>
    ISignalWithTimestamp<DebugIpcStart> OnDebugIpcStart { get; }
    ISignalWithTimestamp<DebugIpcStop> OnDebugIpcStop { get; }

    /// <summary>
    /// Timestamped delay events for message checks and input processing.
    /// </summary>
    ISignalWithTimestamp<MessageCheckDelay> OnMessageCheckDelay { get; }
    ISignalWithTimestamp<InputProcessDelay> OnInputProcessDelay { get; }
  }
}
