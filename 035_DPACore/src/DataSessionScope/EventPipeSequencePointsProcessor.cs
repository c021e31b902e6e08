/*
 * Streams a section of ulong sequence-point values and fires each one on
 * IClrEvents.OnEventPipeSequencePoint. Each value also serves as the processor's timestamp. A
 * private byte offset grows by the size of one value on every successful move, so
 * ProcessEventsUntilOffset can compare it with a byte offset.
 */
using System;
using BeatyBit.Armature;
using DPA.Core.ControllerScope;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope
{
  [UsedImplicitly]
  public class EventPipeSequencePointsProcessor : IEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EventPipeSequencePointsProcessor>();
    
    private readonly IClrEvents myClrEvents;
    private readonly ILogger myLogger;
    private readonly IStreamingSectionEnumerator<ulong> myReader;
    /// <summary>
    /// Bytes consumed so far; it starts at 0 and grows only in MoveNext.
    /// </summary>
    private ulong myOffset;

    public EventPipeSequencePointsProcessor(
      MediatorSessionId mediatorSessionId,
      [NotNull] IClrEvents clrEvents,
      [Inject((TimelineSectionTypes) 2161)] IMemoryMappedSection section,
      Lifetime lifetime)
    {
      this.myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof (clrEvents));
      // Enumerates the section as unaligned ulong values; the enumerator starts before the first
      // element.
      this.myReader = new UnalignedBlittableStructStreamingSection<ulong>(lifetime, (IReadonlyMemoryMappedSection) section).GetEnumerator();
      this.myLogger = ourLogger.GetSublogger($"ClrDataProvider_{mediatorSessionId}");
    }

    public bool TryGetCurrentEventTimestamp(out ulong timestamp)
    {
      // Lazily moves to the first value when none is current; an empty section yields timestamp 0
      // and false.
      timestamp = !this.myReader.HasCurrent && !this.MoveNext() ? 0UL : this.myReader.Current;
      return this.myReader.HasCurrent;
    }

    private void ProcessCurrentEvent()
    {
      this.myLogger.Trace($"ReadRuntimeEvents SequencePoint:{this.myReader.Current}");
      this.myClrEvents.OnEventPipeSequencePoint.Fire(this.myReader.Current);
    }

    public TimelineSectionTypes SectionType
    {
      get
      {
        return (TimelineSectionTypes) 2161;
      }
    }

    public void ProcessEvent()
    {
      this.ProcessCurrentEvent();
      this.MoveNext();
    }

    private bool MoveNext()
    {
      if (!this.myReader.MoveNext())
        return false;
      // 8 is the size of one ulong, so after three values the offset is 24.
      this.myOffset += 8UL;
      return true;
    }

    /// <summary>
    /// Same loop shape as the runtime processor, but it returns the current sequence-point value.
    /// For example, from offset 0 with 24 requested, it moves three times and fires each value.
    /// </summary>
    public ulong ProcessEventsUntilOffset(ulong offset)
    {
      for (; this.myOffset < offset; this.ProcessCurrentEvent())
      {
        if (!this.MoveNext())
        {
          ourLogger.Warn($"no events. Current offset: {this.myOffset}, requested offset {offset}");
          return this.myReader.Current;
        }
      }
      return this.myReader.Current;
    }
  }
}
