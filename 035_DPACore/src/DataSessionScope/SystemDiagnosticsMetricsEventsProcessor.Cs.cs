/*
 * Reads one memory-mapped event-log section of System.Diagnostics.Metrics events and raises each
 * event on IClrEvents as a typed record stamped with its tick. One stream reader holds the current
 * position and the buffer for the current event, and every method works on it. ProcessEvent
 * handles the buffered event and then advances. ProcessEventsUntilOffset advances first and then
 * handles each newly read event. An event id outside the known set throws.
 */
using System;
using BeatyBit.Armature;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using System.Runtime.CompilerServices;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.SystemDiagnosticsMetrics;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.System_Diagnostics_Metrics.V16;

namespace DPA.Core.DataSessionScope;

[UsedImplicitly]
public class SystemDiagnosticsMetricsEventsProcessor : IEventsProcessor
{
    static readonly ILogger ourLogger = Logger.GetLogger<SystemDiagnosticsMetricsEventsProcessor>();

    /// <summary>
    /// The reader is created once over the injected section, is bound to the lifetime, and owns the
    /// only cursor this processor has.
    /// </summary>
    readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
    readonly ILogger myLogger;
    readonly IClrEvents myClrEvents;

    public SystemDiagnosticsMetricsEventsProcessor(MediatorSessionId mediatorSessionId,
        [NotNull] IClrEvents clrEvents,
        [Inject(TimelineSectionTypes.EventLog_System_Diagnostics_Metrics_4particular)] IMemoryMappedSection section,
        Lifetime lifetime
    )
    {
        myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
        myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
        // The sublogger is named from ClrDataProvider and the session id, so per-event traces
        // carry the session they belong to.
        myLogger = ourLogger.GetSublogger($"{nameof(ClrDataProvider)}_{mediatorSessionId}");
    }

    /// <summary>
    /// Reports the buffered event's timestamp through the reader without advancing or processing
    /// anything.
    /// </summary>
    public bool TryGetCurrentEventTimestamp(out ulong timestamp) => myReader.TryGetTimestamp(out timestamp);

    /// <summary>
    /// Reads only from the reader's current buffer, so the caller must have a valid event loaded;
    /// every fired record carries the buffer's system tick, not a time from the payload.
    /// </summary>
    void ProcessCurrentEvent()
    {
        myLogger.Trace($"{myReader.Buffer.EventId} {myReader.Buffer.SystemData.Tick}");
        switch (myReader.Buffer.EventId)
        {
            // A stack walk (id 0) fires nothing.
            case EventId.StackWalk: break;
            // The case name selects which payload view of the buffer is read; each view's fields
            // are copied into the record in the same order: session, meter, instrument, unit,
            // tags, then the value.
            case EventId.CounterRateValuePublishedId1:
                myClrEvents.OnCounterRateValuePublished.Fire(myReader.Buffer.SystemData.Tick, new CounterRateValuePublished(
                    myReader.Buffer.CounterRateValuePublishedId1.sessionId,
                    myReader.Buffer.CounterRateValuePublishedId1.meterName,
                    myReader.Buffer.CounterRateValuePublishedId1.instrumentName,
                    myReader.Buffer.CounterRateValuePublishedId1.unit,
                    myReader.Buffer.CounterRateValuePublishedId1.tags,
                    myReader.Buffer.CounterRateValuePublishedId1.rate
                    ));
                break;
            case EventId.GaugeValuePublishedId2:
                myClrEvents.OnGaugeValuePublished.Fire(myReader.Buffer.SystemData.Tick, new GaugeValuePublished(
                    myReader.Buffer.GaugeValuePublishedId2.sessionId,
                    myReader.Buffer.GaugeValuePublishedId2.meterName,
                    myReader.Buffer.GaugeValuePublishedId2.instrumentName,
                    myReader.Buffer.GaugeValuePublishedId2.unit,
                    myReader.Buffer.GaugeValuePublishedId2.tags,
                    myReader.Buffer.GaugeValuePublishedId2.lastValue
                ));
                break;
            case EventId.HistogramValuePublishedId3:
                myClrEvents.OnHistogramValuePublished.Fire(myReader.Buffer.SystemData.Tick, new HistogramValuePublished(
                    myReader.Buffer.HistogramValuePublishedId3.sessionId,
                    myReader.Buffer.HistogramValuePublishedId3.meterName,
                    myReader.Buffer.HistogramValuePublishedId3.instrumentName,
                    myReader.Buffer.HistogramValuePublishedId3.unit,
                    myReader.Buffer.HistogramValuePublishedId3.tags,
                    myReader.Buffer.HistogramValuePublishedId3.quantiles
                    ));
                break;
            case EventId.UpDownCounterRateValuePublishedId4V1:
                myClrEvents.OnUpDownCounterRateValuePublished.Fire(myReader.Buffer.SystemData.Tick, new UpDownCounterRateValuePublished(
                    myReader.Buffer.UpDownCounterRateValuePublishedId4V1.sessionId,
                    myReader.Buffer.UpDownCounterRateValuePublishedId4V1.meterName,
                    myReader.Buffer.UpDownCounterRateValuePublishedId4V1.instrumentName,
                    myReader.Buffer.UpDownCounterRateValuePublishedId4V1.unit,
                    myReader.Buffer.UpDownCounterRateValuePublishedId4V1.tags,
                    myReader.Buffer.UpDownCounterRateValuePublishedId4V1.value
                ));
                break;
            // Because this throws before ProcessEvent advances, a failing event stays buffered; in
            // ProcessEventsUntilOffset the reader has already moved onto it.
            default: throw new ArgumentOutOfRangeException();
        }
    }

    public TimelineSectionTypes SectionType => myReader.Type;

    /// <summary>
    /// The result of TryReadNextEvent is ignored, so reaching the end of the section is not
    /// reported here.
    /// </summary>
    public void ProcessEvent()
    {
        ProcessCurrentEvent();

        myReader.TryReadNextEvent();
    }

    /// <summary>
    /// Advances before processing, so the event buffered on entry is not handled here. For example,
    /// if the reader's Offset is 100, the target is 250, and reads move Offset to 180 and then 260,
    /// both events are processed and the loop stops at 260. The tick of the 260 event is returned,
    /// even though it lies past the target.
    /// </summary>
    public ulong ProcessEventsUntilOffset(ulong offset)
    {
        while (myReader.Offset < offset)
        {
            if (!myReader.TryReadNextEvent())
            {
                // If the section runs out before the target, the method logs through the static
                // logger and returns the tick still in the buffer, which belongs to the last event
                // read.
                ourLogger.Warn($"no events. Current offset: {myReader.Offset}, requested offset {offset}");
                return myReader.Buffer.SystemData.Tick;
            }
            ProcessCurrentEvent();
        }
        // If Offset already reached the target on entry, nothing is processed and this is the tick
        // of the unprocessed buffered event.
        return myReader.Buffer.SystemData.Tick;
    }
}
