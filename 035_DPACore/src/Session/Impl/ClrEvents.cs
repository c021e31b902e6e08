/*
 * Holds one named signal for each kind of runtime event the collector reports, so publishers and
 * subscribers can share them through IClrEvents. Each property is a getter-only auto-property
 * created once with the object, so every caller gets the same signal instance. Most signals carry
 * a ulong timestamp with their payload, which lets ClrEventsArranger buffer them and replay them
 * in time order. The rest (session start, rundown, module and method loads, method offsets,
 * sampling, sequence points) are plain signals that the arranger forwards as they come.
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
using JetBrains.DataFlow;

namespace DPA.Core.Session.Impl
{
  public class ClrEvents : IClrEvents
  {
    /// <summary>
    /// The global-qualified type name keeps the SessionStarted event type apart from this property
    /// of the same name.
    /// </summary>
    public ISignal<global::DPA.Core.DataCollector.Dal.SessionStarted> SessionStarted { get; } =
      new Signal<global::DPA.Core.DataCollector.Dal.SessionStarted>("SessionStarted");
    /// <summary>
    /// Carries no payload; the arranger fires the target's EventsFinished only after it has flushed
    /// every buffered event.
    /// </summary>
    public ISimpleSignal EventsFinished { get; } = new SimpleSignal("EventsFinished");
    
    /// <summary>
    /// Forwarded by the arranger as soon as the source fires it, ahead of any timestamped events
    /// still buffered.
    /// </summary>
    public ISimpleSignal RundownFinished { get; } = new SimpleSignal("RundownFinished");
    
    // Event
    public ISignal<ulong> OnEventPipeSequencePoint { get; } = 
      new Signal<ulong>("OnEventPipeSequencePoint");
    
    /// <summary>
    /// Load and offset signals have no timestamp, so they can reach subscribers before timestamped
    /// events that happened earlier but are still held back.
    /// </summary>
    public ISignal<ModuleLoad> OnModuleLoad { get; } = 
      new Signal<ModuleLoad>("OnModuleLoad");
    
    public ISignal<MethodLoad> OnMethodLoad { get; } = 
      new Signal<MethodLoad>("OnMethodLoad");
    
    public ISignal<MethodOffsets> OnMethodOffsets { get; } = 
      new Signal<MethodOffsets>("OnMethodOffsets");
    
    /// <summary>
    /// The payload is wrapped in EventWithCallstack, so subscribers get the allocation tick
    /// together with its call stack.
    /// </summary>
    public ISignalWithTimestamp<EventWithCallstack<AllocationTick>> OnAllocationTickWithCallstack { get; } =
      new SignalWithTimestamp<EventWithCallstack<AllocationTick>>("OnAllocationTickWithCallstack");

    /// <summary>
    /// GC start, stop and heap statistics are all timestamped, so after arranging they reach
    /// subscribers in time order.
    /// </summary>
    public ISignalWithTimestamp<GcStart> OnGcStart { get; } =
      new SignalWithTimestamp<GcStart>("OnGcStart");
    
    public ISignalWithTimestamp<GcStop> OnGcStop { get; } =
      new SignalWithTimestamp<GcStop>("OnGcStop");
    
    public ISignalWithTimestamp<GcHeapStat> OnGcHeapStat { get; } =
      new SignalWithTimestamp<GcHeapStat>("OnGcHeapStat");

    /// <summary>
    /// Event counter and metric value signals follow; each carries its own timestamp and is
    /// reordered on its own EventGroup.
    /// </summary>
    public ISignalWithTimestamp<SumEventCounter> OnSumEventCounter { get; } =
      new SignalWithTimestamp<SumEventCounter>("OnSumEventCounter");
    
    public ISignalWithTimestamp<MeanEventCounter> OnMeanEventCounter { get; } =
      new SignalWithTimestamp<MeanEventCounter>("OnMeanEventCounter");
    
    public ISignalWithTimestamp<CounterRateValuePublished> OnCounterRateValuePublished { get; } =
      new SignalWithTimestamp<CounterRateValuePublished>("OnCounterRateValuePublished");
    
    public ISignalWithTimestamp<GaugeValuePublished> OnGaugeValuePublished { get; } =
      new SignalWithTimestamp<GaugeValuePublished>("OnGaugeValuePublished");

    public ISignalWithTimestamp<HistogramValuePublished> OnHistogramValuePublished { get; } =
      new SignalWithTimestamp<HistogramValuePublished>("OnHistogramValuePublished");

    public ISignalWithTimestamp<UpDownCounterRateValuePublished> OnUpDownCounterRateValuePublished { get; } =
      new SignalWithTimestamp<UpDownCounterRateValuePublished>("OnUpDownCounterRateValuePublished");

    /// <summary>
    /// Connection-opened and command-executing events come with a call stack, while their closing
    /// and completion events come without one.
    /// </summary>
    public ISignalWithTimestamp<EventWithCallstack<ConnectionOpened>> OnConnectionOpenedWithCallstack { get; } =
      new SignalWithTimestamp<EventWithCallstack<ConnectionOpened>>("OnConnectionOpenedWithCallstack");

    public ISignalWithTimestamp<ConnectionClosed> OnConnectionClosed { get; } =
      new SignalWithTimestamp<ConnectionClosed>("OnConnectionClosed");

    public ISignalWithTimestamp<EventWithCallstack<CommandExecuting>> OnCommandExecutingWithCallstack { get; } =
      new SignalWithTimestamp<EventWithCallstack<CommandExecuting>>("OnCommandExecutingWithCallstack");

    public ISignalWithTimestamp<CommandExecuted> OnCommandExecuted { get; } =
      new SignalWithTimestamp<CommandExecuted>("OnCommandExecuted");

    public ISignalWithTimestamp<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; } =
      new SignalWithTimestamp<CommandDataReaderDisposing>("OnCommandDataReaderDisposing");

    /// <summary>
    /// ASP events are timestamped and are buffered like the others.
    /// </summary>
    public ISignalWithTimestamp<AspBeforeEvent> OnAspBeforeEvent { get; } =
      new SignalWithTimestamp<AspBeforeEvent>("OnAspBeforeEvent");

    public ISignalWithTimestamp<AfterControllerActionMethod> OnAfterControllerActionMethod { get; } =
      new SignalWithTimestamp<AfterControllerActionMethod>("OnAfterControllerActionMethod");

    public ISignalWithTimestamp<AfterHandlerMethod> OnAfterHandlerMethod { get; } =
      new SignalWithTimestamp<AfterHandlerMethod>("OnAfterHandlerMethod");

    public ISignalWithTimestamp<AfterViewComponent> OnAfterViewComponent { get; } =
      new SignalWithTimestamp<AfterViewComponent>("OnAfterViewComponent");
    
    /// <summary>
    /// Debugger break and continue events both carry timestamps, so after arranging they arrive in
    /// the order they happened.
    /// </summary>
    public ISignalWithTimestamp<DebuggerBreak> OnDebuggerBreak { get; } =
      new SignalWithTimestamp<DebuggerBreak>("OnDebuggerBreak");

    public ISignalWithTimestamp<DebuggerContinue> OnDebuggerContinue { get; } =
      new SignalWithTimestamp<DebuggerContinue>("OnDebuggerContinue");

    public ISignalWithTimestamp<MainThreadEvent> OnMainThread { get; } =
      new SignalWithTimestamp<MainThreadEvent>("OnMainThread");

    /// <summary>
    /// Sampling info is a plain signal with no timestamp, so the arranger passes it straight
    /// through.
    /// </summary>
    public ISignal<SamplingInfo> OnSortedSampling { get; } =
      new Signal<SamplingInfo>("OnSortedSampling");

    public ISignalWithTimestamp<ThreadReady> OnThreadReady { get; } =
      new SignalWithTimestamp<ThreadReady>("OnThreadReady");

    /// <summary>
    /// Start and stop events of the debug IPC are arranged separately and meet again only through
    /// their timestamps.
    /// </summary>
    public ISignalWithTimestamp<DebugIpcStart> OnDebugIpcStart { get; } =
      new SignalWithTimestamp<DebugIpcStart>("OnDebugIpcStart");

    public ISignalWithTimestamp<DebugIpcStop> OnDebugIpcStop { get; } =
      new SignalWithTimestamp<DebugIpcStop>("OnDebugIpcStop");

    /// <summary>
    /// Delay measurements for message checks and input processing are timestamped like the other
    /// arranged events.
    /// </summary>
    public ISignalWithTimestamp<MessageCheckDelay> OnMessageCheckDelay { get; } =
      new SignalWithTimestamp<MessageCheckDelay>("OnMessageCheckDelay");

    public ISignalWithTimestamp<InputProcessDelay> OnInputProcessDelay { get; } =
      new SignalWithTimestamp<InputProcessDelay>("OnInputProcessDelay");
  }
}
