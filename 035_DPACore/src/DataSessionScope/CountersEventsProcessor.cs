/*
 * Turns each record of the event-counter timeline section into a typed counter event fired on the
 * shared CLR events hub. A SectionParserStreamReader holds the cursor into the memory-mapped
 * section, and ProcessCurrentEvent decodes whatever record it currently buffers. The two public
 * drivers differ only in order: ProcessEvent handles the buffered record and then advances, while
 * ProcessEventsUntilOffset advances first and then handles each record it reads.
 */
#nullable enable

using System;
using JetBrains.Annotations;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.Counters;
using DPA.Core.Session.Impl;
using JetBrains.Common.MemoryMappedStorage;
using BeatyBit.Armature;
using DPA.Core.DataCollector.Dal.EventCounters;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope
{
  /// <summary>
  /// Processor for .NET event counter events
  /// </summary>
  [UsedImplicitly]
  public class CountersEventsProcessor : IEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CountersEventsProcessor>();
    private readonly DPA.Core.Session.IClrEvents myClrEvents;
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
    private readonly ILogger myLogger;
    public CountersEventsProcessor(
      MediatorSessionId mediatorSessionId,
      [NotNull] DPA.Core.Session.IClrEvents clrEvents,
      [Inject(TimelineSectionTypes.DPACountersProvider_event)] IMemoryMappedSection section, Lifetime lifetime)
    {
      myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
      // The reader is bound to the injected lifetime, and the section comes from the Inject tag
      // for the counters-provider section type.
      myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
      // Per-session sublogger named after ClrDataProvider plus the session id; trace lines go
      // here, but the warning in ProcessEventsUntilOffset goes to the static logger.
      myLogger = ourLogger.GetSublogger($"{nameof(ClrDataProvider)}_{mediatorSessionId}");
    }

    public bool TryGetCurrentEventTimestamp(out ulong timestamp) => myReader.TryGetTimestamp(out timestamp);

    private void ProcessCurrentEvent()
    {
      myLogger.Trace($"{myReader.Buffer.EventId} {myReader.Buffer.SystemData.Tick}");
      // Sum and mean counters are fired with the record's tick as the event time, with IntervalSec
      // narrowed to float. StackWalk records are consumed with no event, and any other id throws
      // ArgumentOutOfRangeException to the caller.
      switch (myReader.Buffer.EventId)
      {
        case JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DotNet_Event_Counters.V16.EventId.SumCounterId1:
          var s = myReader.Buffer.SumCounterId1;
          myClrEvents.OnSumEventCounter.Fire(
            myReader.Buffer.SystemData.Tick,
            new SumEventCounter(s.ProviderName, s.Name, s.DisplayName, s.DisplayUnits, s.Increment,
              (float)s.IntervalSec));
          break;
        case JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DotNet_Event_Counters.V16.EventId.MeanCounterId2:
          var m = myReader.Buffer.MeanCounterId2;
          myClrEvents.OnMeanEventCounter.Fire(
            myReader.Buffer.SystemData.Tick,
            new MeanEventCounter(m.ProviderName, m.Name, m.DisplayName, m.DisplayUnits, m.Mean,
              (float)m.IntervalSec));
          break;
        case JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DotNet_Event_Counters.V16.EventId.StackWalk:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public void ProcessEvent()
    {
      ProcessCurrentEvent();
      myReader.TryReadNextEvent();
    }

    /// <summary>
    /// Loops while the reader's offset is below the target, reading and then processing. It returns
    /// the buffered tick afterwards: that is the last processed record's tick, or, if the section
    /// runs dry first, whatever the buffer holds after the failed read, which is also logged as a
    /// warning.
    /// </summary>
    public ulong ProcessEventsUntilOffset(ulong offset)
    {
      while (myReader.Offset < offset)
      {
        if (!myReader.TryReadNextEvent())
        {
          ourLogger.Warn($"no events. Current offset: {myReader.Offset}, requested offset {offset}");
          return myReader.Buffer.SystemData.Tick;
        }
        ProcessCurrentEvent();
      }

      return myReader.Buffer.SystemData.Tick;
    }

    public TimelineSectionTypes SectionType => myReader.Type;
  }
}
