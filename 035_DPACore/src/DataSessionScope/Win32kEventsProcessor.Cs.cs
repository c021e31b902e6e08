/*
 * Reads the memory-mapped section of Win32k event-log entries and raises input-delay and
 * message-check-delay records on IClrEvents, stamped with each event's tick. It follows the same
 * reader pattern as SystemDiagnosticsMetricsEventsProcessor: ProcessEvent handles the buffered
 * event and then advances, and ProcessEventsUntilOffset advances and then handles each new event.
 * Stack walk events are skipped, and any other unknown id throws.
 */
using BeatyBit.Armature;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using System;
using System.Runtime.CompilerServices;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.Win32k;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_Win32k.V16;
using EventId = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_Win32k.V16.EventId;
using InputProcessDelay = DPA.Core.DataCollector.Dal.Win32k.InputProcessDelay;
using MessageCheckDelay = DPA.Core.DataCollector.Dal.Win32k.MessageCheckDelay;

namespace DPA.Core.DataSessionScope;

[UsedImplicitly]
public class Win32kEventsProcessor : IEventsProcessor
{
    static readonly ILogger ourLogger = Logger.GetLogger<Win32kEventsProcessor>();

    readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
    readonly ILogger myLogger;
    readonly IClrEvents myClrEvents;

    /// <summary>
    /// The constructor resolves the Win32k section through its Inject key; the parameter order
    /// differs from the metrics processor, but resolution goes by type and key.
    /// </summary>
    public Win32kEventsProcessor(
        MediatorSessionId mediatorSessionId,
        [Inject(TimelineSectionTypes.EventLog_Microsoft_Windows_Win32k_3particular)] IMemoryMappedSection section,
        [NotNull] IClrEvents clrEvents,
        Lifetime lifetime
    )
    {
        myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
        myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
        myLogger = ourLogger.GetSublogger($"{nameof(ClrDataProvider)}_{mediatorSessionId}");
    }

    public bool TryGetCurrentEventTimestamp(out ulong timestamp) => myReader.TryGetTimestamp(out timestamp);

    void ProcessCurrentEvent()
    {
        myLogger.Trace($"{myReader.Buffer.EventId} {myReader.Buffer.SystemData.Tick}");
        switch (myReader.Buffer.EventId)
        {
            // A stack walk (id 0) fires nothing.
            case EventId.StackWalk: break;
            case EventId.InputProcessDelayId1:
                // The thread id comes from the event's system header, not from the payload, and is
                // passed first to both delay records.
                myClrEvents.OnInputProcessDelay.Fire(myReader.Buffer.SystemData.Tick, new InputProcessDelay(
                    myReader.Buffer.SystemData.ThreadId,
                    myReader.Buffer.InputProcessDelayId1.Flags,
                    myReader.Buffer.InputProcessDelayId1.TimeSinceInputRemoveMs,
                    myReader.Buffer.InputProcessDelayId1.TimeSinceOldestInputMs
                ));
                break;
            case EventId.MessageCheckDelayId2:
                myClrEvents.OnMessageCheckDelay.Fire(myReader.Buffer.SystemData.Tick, new MessageCheckDelay(
                    myReader.Buffer.SystemData.ThreadId,
                    myReader.Buffer.MessageCheckDelayId2.Flags,
                    myReader.Buffer.MessageCheckDelayId2.DelayTimeMs,
                    myReader.Buffer.MessageCheckDelayId2.TimeSinceInputRemoveMs,
                    myReader.Buffer.MessageCheckDelayId2.TimeSinceOldestInputMs
                ));
                break;
            // Because this throws before ProcessEvent advances the reader, the offending event
            // remains buffered.
            default: throw new ArgumentOutOfRangeException();
        }
    }

    public TimelineSectionTypes SectionType => myReader.Type;

    /// <summary>
    /// The buffered event is processed before the reader moves on, and the read result is
    /// discarded.
    /// </summary>
    public void ProcessEvent()
    {
        ProcessCurrentEvent();

        myReader.TryReadNextEvent();
    }

    /// <summary>
    /// Only events read after entry are processed; the last one may lie at or past the requested
    /// offset.
    /// </summary>
    public ulong ProcessEventsUntilOffset(ulong offset)
    {
        while (myReader.Offset < offset)
        {
            if (!myReader.TryReadNextEvent())
            {
                ourLogger.Warn($"no events. Current offset: {myReader.Offset}, requested offset {offset}");
                // When reading fails, the method returns the tick of the last event that was read
                // rather than a tick at the requested offset.
                return myReader.Buffer.SystemData.Tick;
            }
            ProcessCurrentEvent();
        }
        return myReader.Buffer.SystemData.Tick;
    }
}
