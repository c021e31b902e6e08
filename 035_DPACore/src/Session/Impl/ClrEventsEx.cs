/*
 * Extension helpers that connect one set of CLR event signals to another. Each forwarding uses
 * FlowInto, so a value fired on the source signal is fired on the matching target signal until the
 * passed lifetime terminates. The helpers cover four jobs: forwarding debugger break and continue
 * signals, forwarding data events either filtered by collector flags or unconditionally, inserting
 * a timestamp-ordering arranger in front of a target, and attaching trace logging. The two
 * data-forwarding methods never forward the debugger break and continue signals, so a caller that
 * needs those must also call the debugger-break method.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  public static class ClrEventsEx
  {
    /// <summary>
    /// Forwards only the break and continue signals, which neither data-forwarding method below
    /// wires. Without this call, a target built from those methods never sees debugger pauses.
    /// </summary>
    public static void RedirectDebuggerBreakEvents(this IClrEvents source, Lifetime lifetime, IClrEvents target)
    {
      source.OnDebuggerBreak.FlowInto(lifetime, target.OnDebuggerBreak);
      source.OnDebuggerContinue.FlowInto(lifetime, target.OnDebuggerContinue);
    }

    /// <summary>
    /// Returns a new event set whose events an arranger delivers into target in timestamp order while
    /// the lifetime lasts. Producers fire into the result; target's subscribers get the arranged order.
    /// </summary>
    public static IClrEvents OrderEvents(this IClrEvents target, Lifetime lifetime)
    {
      var result = new ClrEvents();

      // The lifetime holds a reference to the arranger, so the arranger stays reachable for as
      // long as the lifetime lasts.
      lifetime.KeepAlive(new ClrEventsArranger(lifetime, target, result));

      // Producers must fire into this returned set and not into target directly, because anything
      // fired straight into target skips the arranger and is not put into timestamp order.
      return result;
    }

    /// <summary>
    /// Forwards each group of data events only when a matching collector flag is set, so events
    /// from groups that were not selected are dropped even if source fires them. OnMainThread is
    /// always forwarded, while module load, method load and method offsets are never forwarded by
    /// this method. For example, with Flags set to Gc alone, only GC start, GC stop, GC heap
    /// statistics and main-thread events reach target.
    /// </summary>
    public static void RedirectNoDebuggerBreakDataEvents(this IClrEvents source, Lifetime lifetime, 
      CollectorParameters collectorParameters, IClrEvents target)
    {
      var collectFlags = collectorParameters.Flags;

      // Allocation ticks pass only with AllocationSampling; the Gc flag alone does not enable
      // them.
      if (collectFlags.HasFlag(CollectFlags.AllocationSampling))
        source.OnAllocationTickWithCallstack.FlowInto(lifetime, target.OnAllocationTickWithCallstack);

      if (collectFlags.HasFlag(CollectFlags.Gc))
      {
        source.OnGcStart.FlowInto(lifetime, target.OnGcStart);
        source.OnGcStop.FlowInto(lifetime, target.OnGcStop);
        source.OnGcHeapStat.FlowInto(lifetime, target.OnGcHeapStat);
      }

      // ASP

      if ((collectFlags & CollectFlags.AllAspFlags) != 0)
        source.OnAspBeforeEvent.FlowInto(lifetime, target.OnAspBeforeEvent);

      // The before-event above is forwarded when any bit of AllAspFlags is set, but each
      // after-event needs its own flag. For example, with only AspHandler set, before-events and
      // handler after-events pass, while controller and view-component after-events do not.
      if (collectFlags.HasFlag(CollectFlags.AspController))
        source.OnAfterControllerActionMethod.FlowInto(lifetime, target.OnAfterControllerActionMethod);

      if (collectFlags.HasFlag(CollectFlags.AspHandler))
        source.OnAfterHandlerMethod.FlowInto(lifetime, target.OnAfterHandlerMethod);

      if (collectFlags.HasFlag(CollectFlags.AspViewComponent))
        source.OnAfterViewComponent.FlowInto(lifetime, target.OnAfterViewComponent);

      // SQL

      if (collectFlags.HasFlag(CollectFlags.EfSqlConnection) ||
          collectFlags.HasFlag(CollectFlags.SystemSqlConnection) ||
          collectFlags.HasFlag(CollectFlags.MicrosoftSqlConnection) ||
          collectFlags.HasFlag(CollectFlags.JbSqlConnection))
      {
        // Opened and closed connection events are wired as a pair whenever any one of the four
        // connection flags is set.
        source.OnConnectionOpenedWithCallstack.FlowInto(lifetime,
          target.OnConnectionOpenedWithCallstack);
        source.OnConnectionClosed.FlowInto(lifetime, target.OnConnectionClosed);
      }

      // Command-executing events pass if any of the four "before" or "executing" flags is set. The
      // executed events below use the matching "after" or "executed" flags.
      if (collectFlags.HasFlag(CollectFlags.EfSqlCommandExecuting) ||
          collectFlags.HasFlag(CollectFlags.SystemSqlCommandBefore) ||
          collectFlags.HasFlag(CollectFlags.MicrosoftSqlCommandBefore) ||
          collectFlags.HasFlag(CollectFlags.JbSqlCommandExecuting))
        source.OnCommandExecutingWithCallstack.FlowInto(lifetime, target.OnCommandExecutingWithCallstack);

      if (collectFlags.HasFlag(CollectFlags.EfSqlCommandExecuted) ||
          collectFlags.HasFlag(CollectFlags.SystemSqlCommandAfter) ||
          collectFlags.HasFlag(CollectFlags.MicrosoftSqlCommandAfter) ||
          collectFlags.HasFlag(CollectFlags.JbSqlCommandExecuted))
        source.OnCommandExecuted.FlowInto(lifetime, target.OnCommandExecuted);

      // Only two flags enable data-reader disposal events, so with SystemSqlConnection or
      // MicrosoftSqlConnection alone these events are not forwarded.
      if (collectFlags.HasFlag(CollectFlags.EfSqlDataReader)
        || collectFlags.HasFlag(CollectFlags.JbSqlDataReader))
        source.OnCommandDataReaderDisposing.FlowInto(lifetime, target.OnCommandDataReaderDisposing);

      if (collectFlags.HasFlag(CollectFlags.DebugIpc))
      {
        source.OnDebugIpcStart.FlowInto(lifetime, target.OnDebugIpcStart);
        source.OnDebugIpcStop.FlowInto(lifetime, target.OnDebugIpcStop);
      }

      if (collectFlags.HasFlag(CollectFlags.Win32k))
      {
        source.OnMessageCheckDelay.FlowInto(lifetime, target.OnMessageCheckDelay);
        source.OnInputProcessDelay.FlowInto(lifetime, target.OnInputProcessDelay);
      }
      
      if (collectFlags.HasFlag(CollectFlags.CSwitch))
        source.OnThreadReady.FlowInto(lifetime, target.OnThreadReady);

      // Any one of the three sampling levels enables sorted-sampling forwarding.
      if (collectFlags.HasFlag(CollectFlags.Sampling) || collectFlags.HasFlag(CollectFlags.SamplingLow) ||
          collectFlags.HasFlag(CollectFlags.SamplingHigh))
        source.OnSortedSampling.FlowInto(lifetime, target.OnSortedSampling);

      // Main-thread events are forwarded regardless of the flags.
      source.OnMainThread.FlowInto(lifetime, target.OnMainThread);

      var eventCountersProviders = collectorParameters.EventCountersProviders;
      // A null provider list and an empty provider list both leave the two event-counter signals
      // unwired.
      if (!eventCountersProviders.IsNullOrEmpty())
      {
        source.OnSumEventCounter.FlowInto(lifetime, target.OnSumEventCounter);
        source.OnMeanEventCounter.FlowInto(lifetime, target.OnMeanEventCounter);
      }

      var metricsProviderInfo = collectorParameters.MetricsProviderInfo;
      var metrics = metricsProviderInfo.Metrics;
      // The four metric signals are wired together, and only when Metrics has at least one entry.
      // A null or empty list leaves all four unwired.
      if (!metrics.IsNullOrEmpty())
      {
        source.OnCounterRateValuePublished.FlowInto(lifetime, target.OnCounterRateValuePublished);
        source.OnGaugeValuePublished.FlowInto(lifetime, target.OnGaugeValuePublished);
        source.OnHistogramValuePublished.FlowInto(lifetime, target.OnHistogramValuePublished);
        source.OnUpDownCounterRateValuePublished.FlowInto(lifetime, target.OnUpDownCounterRateValuePublished);
      }
    }

    /// <summary>
    /// Forwards every data signal with no flag filtering, including module load, method load and
    /// method offsets, which the flag-based overload never forwards. Debugger break and continue
    /// are still excluded, and so are SessionStarted and EventsFinished.
    /// </summary>
    public static void RedirectNoDebuggerBreakDataEvents(this ClrEvents source, Lifetime lifetime, ClrEvents target)
    {
      // Module, method and offset events are forwarded first, but this only sets the order of the
      // subscriptions. It does not order the events themselves, because each forwarding fires
      // independently when its source fires.
      source.OnModuleLoad.FlowInto(lifetime, target.OnModuleLoad);
      source.OnMethodLoad.FlowInto(lifetime, target.OnMethodLoad);
      source.OnMethodOffsets.FlowInto(lifetime, target.OnMethodOffsets);

      // GC

      source.OnAllocationTickWithCallstack.FlowInto(lifetime, target.OnAllocationTickWithCallstack);
      source.OnGcStart.FlowInto(lifetime, target.OnGcStart);
      source.OnGcStop.FlowInto(lifetime, target.OnGcStop);
      source.OnGcHeapStat.FlowInto(lifetime, target.OnGcHeapStat);

      // EventCounters

      source.OnSumEventCounter.FlowInto(lifetime, target.OnSumEventCounter);
      source.OnMeanEventCounter.FlowInto(lifetime, target.OnMeanEventCounter);

      source.OnCounterRateValuePublished.FlowInto(lifetime, target.OnCounterRateValuePublished);
      source.OnGaugeValuePublished.FlowInto(lifetime, target.OnGaugeValuePublished);
      source.OnHistogramValuePublished.FlowInto(lifetime, target.OnHistogramValuePublished);
      source.OnUpDownCounterRateValuePublished.FlowInto(lifetime, target.OnUpDownCounterRateValuePublished);

      // SQL

      source.OnConnectionOpenedWithCallstack.FlowInto(lifetime, target.OnConnectionOpenedWithCallstack);
      source.OnConnectionClosed.FlowInto(lifetime, target.OnConnectionClosed);
      source.OnCommandExecutingWithCallstack.FlowInto(lifetime, target.OnCommandExecutingWithCallstack);
      source.OnCommandExecuted.FlowInto(lifetime, target.OnCommandExecuted);
      source.OnCommandDataReaderDisposing.FlowInto(lifetime, target.OnCommandDataReaderDisposing);

      // ASP

      source.OnAspBeforeEvent.FlowInto(lifetime, target.OnAspBeforeEvent);
      source.OnAfterControllerActionMethod.FlowInto(lifetime, target.OnAfterControllerActionMethod);
      source.OnAfterHandlerMethod.FlowInto(lifetime, target.OnAfterHandlerMethod);
      source.OnAfterViewComponent.FlowInto(lifetime, target.OnAfterViewComponent);

      // The groups below match the flag-gated groups of the other overload, but here each group is
      // wired unconditionally.
      source.OnMainThread.FlowInto(lifetime, target.OnMainThread);

      source.OnSortedSampling.FlowInto(lifetime, target.OnSortedSampling);

      source.OnThreadReady.FlowInto(lifetime, target.OnThreadReady);

      source.OnDebugIpcStart.FlowInto(lifetime, target.OnDebugIpcStart);
      source.OnDebugIpcStop.FlowInto(lifetime, target.OnDebugIpcStop);

      source.OnMessageCheckDelay.FlowInto(lifetime, target.OnMessageCheckDelay);
      source.OnInputProcessDelay.FlowInto(lifetime, target.OnInputProcessDelay);
    }

    /// <summary>
    /// Subscribes a trace-logging handler to each signal for the length of the lifetime. Every
    /// handler writes the received value's ToString, except EventsFinished, which writes a fixed
    /// text.
    /// </summary>
    public static void Log(this IClrEvents events, Lifetime lifetime, string name)
    {
      // The sublogger name is built from the caller's name, so, for example, a name of "Ordered"
      // gives "ClrEvents_Ordered". This lets separate event sets be logged and filtered
      // separately.
      var logger = Logger.GetLogger<ClrEvents>().GetSublogger("ClrEvents_" + name);
      // If trace logging is off when this runs, nothing is subscribed and the method costs
      // nothing. Turning trace on later does not add subscriptions for this lifetime.
      if (!logger.IsEnabled(LoggingLevel.TRACE))
        return;

      // The first message is written immediately, and the second is written when the lifetime
      // terminates. This marks the span during which the subscriptions below are active.
      lifetime.Bracket(
        () => logger.Verbose("Start logging events"),
        () => logger.Verbose("Stop logging events"));

      events.SessionStarted.Advise(lifetime, a => logger.Trace(a.ToString()));
      events.EventsFinished.Advise(lifetime, _ => logger.Trace("EventsFinished"));
      events.OnModuleLoad.Advise(lifetime, a => logger.Trace(a.ToString()));
      events.OnMethodLoad.Advise(lifetime, a => logger.Trace(a.ToString()));
      events.OnMethodOffsets.Advise(lifetime, a => logger.Trace(a.ToString()));
      // Most data signals are subscribed through AdviseWithTimestamp, while session, module,
      // method and sorted-sampling signals use plain Advise.
      events.OnAllocationTickWithCallstack.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnGcStart.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnGcStop.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));

      events.OnSumEventCounter.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnMeanEventCounter.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));

      events.OnCounterRateValuePublished.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnGaugeValuePublished.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnHistogramValuePublished.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnUpDownCounterRateValuePublished.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));

      events.OnCommandExecutingWithCallstack.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnCommandExecuted.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnConnectionOpenedWithCallstack.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnConnectionClosed.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnCommandDataReaderDisposing.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));

      events.OnAspBeforeEvent.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnAfterControllerActionMethod.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnAfterHandlerMethod.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnAfterViewComponent.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));

      // Unlike the data-forwarding methods, logging also covers debugger break and continue, so a
      // logged set shows pauses alongside data events.
      events.OnDebuggerBreak.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnDebuggerContinue.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnMainThread.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      // Sorted sampling is subscribed with plain Advise, unlike the timestamped signals around it.
      events.OnSortedSampling.Advise(lifetime, a => logger.Trace(a.ToString()));
      events.OnThreadReady.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnDebugIpcStart.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnDebugIpcStop.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnMessageCheckDelay.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
      events.OnInputProcessDelay.AdviseWithTimestamp(lifetime, a => logger.Trace(a.ToString()));
    }
  }
}
