/*
 * Converts debugger break and continue records from the debugger-worker timeline section into
 * DebuggerBreak and DebuggerContinue events on the shared CLR events hub. The section reader holds
 * the cursor, and ProcessCurrentEvent decodes the buffered record. ProcessEvent handles that
 * record and then advances, while ProcessEventsUntilOffset reads ahead and handles records until
 * the reader reaches a given offset.
 */
using System;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.DebuggerWorkerEvents;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using BeatyBit.Armature;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope
{
  /// <summary>
  /// Processor for debugger break and continue events
  /// </summary>
  [UsedImplicitly]
  public class DebuggerWorkerEventsProcessor : IEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DebuggerWorkerEventsProcessor>();
    private readonly IClrEvents myClrEvents;
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
    private readonly ILogger myLogger;

    public DebuggerWorkerEventsProcessor(
      MediatorSessionId mediatorSessionId,
      [NotNull] IClrEvents clrEvents,
      [Inject(TimelineSectionTypes.DebuggerWorkerEvents)]
      IMemoryMappedSection section, Lifetime lifetime)
    {
      myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
      myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
      // Sublogger named after ClrDataProvider plus the session id; only trace output uses it.
      myLogger = ourLogger.GetSublogger($"{nameof(ClrDataProvider)}_{mediatorSessionId}");
    }

    public bool TryGetCurrentEventTimestamp(out ulong timestamp) => myReader.TryGetTimestamp(out timestamp);

    private void ProcessCurrentEvent()
    {
      myLogger.Trace($"{myReader.Buffer.EventId}  {myReader.Buffer.SystemData.Tick}");
      // Each event is fired at the record's tick and carries the process id plus the record's own
      // timestamp, cast to long and used as TimeSpan ticks; under the default unchecked
      // conversion, a value above long.MaxValue turns negative. StackWalk records are ignored, and
      // any other id throws ArgumentOutOfRangeException.
      switch (myReader.Buffer.EventId)
      {
        case JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DebuggerWorker_Events.V16.EventId.DebuggerBreakId1:
          var breakS = myReader.Buffer.DebuggerBreakId1;
          myClrEvents.OnDebuggerBreak.Fire(myReader.Buffer.SystemData.Tick, new DebuggerBreak(breakS.processId, new TimeSpan((long)breakS.timestamp)));
          break;
        case JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DebuggerWorker_Events.V16.EventId.DebuggerContinueId2:
          var continueS = myReader.Buffer.DebuggerContinueId2;
          myClrEvents.OnDebuggerContinue.Fire(myReader.Buffer.SystemData.Tick, new DebuggerContinue(continueS.processId, new TimeSpan((long)continueS.timestamp)));
          break;
        case JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DebuggerWorker_Events.V16.EventId.StackWalk:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public TimelineSectionTypes SectionType => myReader.Type;

    public void ProcessEvent()
    {
      ProcessCurrentEvent();
      myReader.TryReadNextEvent();
    }

    /// <summary>
    /// Stops at the first offset at or past the target. If no further record can be read, it warns
    /// on the static logger and returns the tick still in the buffer; otherwise it returns the tick
    /// of the last record processed.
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
  }
}
