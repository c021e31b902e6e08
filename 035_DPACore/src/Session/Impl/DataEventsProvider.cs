/*
 * Republishes the collector's CLR events through this class's own signals and applies some
 * filtering along the way. Database command and connection events with an empty id are dropped. A
 * shared per-thread deduplicator can also suppress command-executing and connection-opened events.
 * Executing commands pass through the executing-command cache before they are fired. Session start
 * and end-of-stream notifications are wired through a lifetime that ends when the session starts.
 */
using System;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sql;

using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class DataEventsProvider : IDataEventsProvider
  {
    /// <summary>
    /// Shared by every handler below, keyed by thread id. An executing or opened event is dropped
    /// when its check returns false. The thread's entry is reset when a command executes, a data
    /// reader is disposed, or a connection closes.
    /// </summary>
    private EventsDeduplicator myDeduplicator = new EventsDeduplicator();

    public ISignal<EventWithCallstack<AllocationTick>> OnAllocationTick { get; }

      = new Signal<EventWithCallstack<AllocationTick>>();

    public ISignal<SumEventCounter> OnSumEventCounter { get; }

      = new Signal<SumEventCounter>();

    public ISignal<CounterRateValuePublished> OnCounterRateValuePublished { get; }

      = new Signal<CounterRateValuePublished>();

    public ISignal<GaugeValuePublished> OnGaugeValuePublished { get; }

      = new Signal<GaugeValuePublished>();

    public ISignal<HistogramValuePublished> OnHistogramValuePublished { get; }

      = new Signal<HistogramValuePublished>();

    public ISignal<UpDownCounterRateValuePublished> OnUpDownCounterRateValuePublished { get; }

      = new Signal<UpDownCounterRateValuePublished>();

    public ISignal<MeanEventCounter> OnMeanEventCounter { get; }

      = new Signal<MeanEventCounter>();


    /// <summary>
    /// Timestamped signals are fired with the timestamp taken from the source event rather than a
    /// new one.
    /// </summary>
    public ISignalWithTimestamp<EventWithCallstack<CommandExecuting>> OnCommandExecuting { get; }

      = new SignalWithTimestamp<EventWithCallstack<CommandExecuting>>(nameof(OnCommandExecuting));
    public ISignalWithTimestamp<CommandExecuted> OnCommandExecuted { get; }

      = new SignalWithTimestamp<CommandExecuted>(nameof(OnCommandExecuted));

    public ISignal<EventWithCallstack<ConnectionOpened>> OnConnectionOpened { get; }

      = new Signal<EventWithCallstack<ConnectionOpened>>();

    public ISignal<ConnectionClosed> OnConnectionClosed { get; }

      = new Signal<ConnectionClosed>();

    public ISignal<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; }

      = new Signal<CommandDataReaderDisposing>();

    public ISignalWithTimestamp<AspBeforeEvent> OnAspBeforeEvent { get; }

      = new SignalWithTimestamp<AspBeforeEvent>("AspBeforeEvent");

    public ISignalWithTimestamp<AfterControllerActionMethod> OnAfterControllerActionMethod { get; }

      = new SignalWithTimestamp<AfterControllerActionMethod>("AfterControllerActionMethod");

    public ISignalWithTimestamp<AfterHandlerMethod> OnAfterHandlerMethod { get; }

      = new SignalWithTimestamp<AfterHandlerMethod>("AfterHandlerMethod");

    public ISignalWithTimestamp<AfterViewComponent> OnAfterViewComponent { get; }

      = new SignalWithTimestamp<AfterViewComponent>("AfterViewComponent");

    public ISignal<DebuggerBreak> OnDebuggerBreak { get; }

      = new Signal<DebuggerBreak>();

    public ISignal<DebuggerContinue> OnDebuggerContinue { get; }

      = new Signal<DebuggerContinue>();

    /// <summary>
    /// May fire multiple times in mediator reuse scenario
    /// </summary>
    public ISignal<Unit> StreamingFinished { get; }

      = new Signal<Unit>();


    public ISignal<SessionStarted> SessionStarted { get; }

      = new Signal<SessionStarted>();

    /// <summary>
    /// Every subscription is bound to the given lifetime, so all forwarding stops when that
    /// lifetime terminates.
    /// </summary>
    public DataEventsProvider(Lifetime lifetime, [NotNull] IClrEvents clrEvents,
                              [NotNull] IExecutingCommandCache executingCommandCache,
                              [NotNull] ISessionStatistics sessionStatistics)
    {
      clrEvents.OnAllocationTickWithCallstack.Advise(lifetime,
        (EventWithCallstack<AllocationTick> @event) =>
        {
          // The allocation is counted in session statistics before subscribers see the event.
          sessionStatistics.AllocationReceived();
          OnAllocationTick.Fire(@event);
        });


      clrEvents.OnCommandExecutingWithCallstack.AdviseWithTimestamp(lifetime, @event =>
      {
        // A command with an empty id returns here, before the deduplicator is consulted, so it
        // leaves the deduplicator's state untouched.
        if(@event.Event.Event.CommandId == Guid.Empty)
          return;

        if(!myDeduplicator.CheckDuplicateCommand(@event.Event.Event.ThreadId, @event.Event.Event.SqlProviderType, @event.Event.Event.CommandText))
          return;

        // The event that is fired is the one returned by the cache's Add, not the incoming object
        // itself.
        OnCommandExecuting.Fire(@event.Timestamp,
          executingCommandCache.Add(new EventWithTimestamp<EventWithCallstack<CommandExecuting>>(@event.Event,
            @event.Timestamp)).Event);
      });

      clrEvents.OnCommandExecuted.AdviseWithTimestamp(lifetime, @event =>
      {
        if(@event.Event.CommandId == Guid.Empty)
          return;

        // The thread's deduplication state is reset before OnCommandExecuted fires, so the next
        // command on that thread is checked against a cleared entry.
        myDeduplicator.Reset(@event.Event.ThreadId);

        OnCommandExecuted.Fire(@event.Timestamp, @event.Event);
      });

      clrEvents.OnCommandDataReaderDisposing.Advise(lifetime, @event =>
      {
        if(@event.CommandId == Guid.Empty)
          return;

        myDeduplicator.Reset(@event.ThreadId);

        OnCommandDataReaderDisposing.Fire(@event);
      });

      clrEvents.OnConnectionOpenedWithCallstack.Advise(lifetime, @event =>
      {
        if(@event.Event.ConnectionId == Guid.Empty)
          return;

        if(!myDeduplicator.CheckDuplicateConnection(@event.Event.ThreadId, @event.Event.SqlProviderType, @event.Event.ConnectionString))
          return;

        OnConnectionOpened.Fire(@event);
      });
      clrEvents.OnConnectionClosed.Advise(lifetime, @event =>
      {
        if(@event.ConnectionId == Guid.Empty)
          return;

        myDeduplicator.Reset(@event.ThreadId);

        OnConnectionClosed.Fire(@event);
      });

      // This is a child of the constructor lifetime and is terminated as soon as the collector
      // reports that the session started.
      var waitSessionStartLifetimeDefinition = Lifetime.Define(lifetime, "DataEventsProviderSessionStartWait");
      // Terminate runs first, so the early-only EventsFinished subscription is removed before
      // SessionStarted subscribers run.
      clrEvents.SessionStarted.Advise(lifetime, @event => { waitSessionStartLifetimeDefinition.Terminate(); SessionStarted.Fire(@event); });
      // This subscription lives only until session start. If EventsFinished arrives before
      // SessionStarted, both this handler and the one below fire, so StreamingFinished fires
      // twice. After session start, it fires once.
      clrEvents.EventsFinished.Advise(waitSessionStartLifetimeDefinition.Lifetime, _ => { StreamingFinished.Fire(); });
      clrEvents.EventsFinished.Advise(lifetime, _ => { StreamingFinished.Fire(); });
    }
  }
}
