/*
 * Decodes one raw counter event into a reusable buffer. The common system header is read first,
 * and its event ID selects which payload follows. Only the field for that payload is overwritten,
 * so the other fields keep values from earlier events. Each counter payload is four
 * null-terminated UTF-16 strings read against a shrinking size budget, followed by two doubles.
 */
using System;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DotNet_Event_Counters.V16;

namespace DPA.Core.DataCollector.Dal.V2.Counters;

/// <summary>
/// EventId is recomputed from SystemData on every access, so SystemData must be filled in before
/// EventId is read.
/// </summary>
public class OneEventBuffer : BufferBase {
  public EventId EventId => (EventId) SystemData.EventId;
  public SumCounterId1  SumCounterId1;
  public MeanCounterId2 MeanCounterId2;
}

public class Parser : IParser<OneEventBuffer> {
  public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer) {
    // This read must come first because the switch below reads EventId from the header it fills.
    buffer.SystemData = contentReader.ReadUnaligned<SystemData>();
    switch (buffer.EventId) {
      case EventId.StackWalk:
        buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
        return;
      case EventId.SumCounterId1 : {
        var size = contentReader.ReadSize();
        var providerName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        // Each string uses two bytes per character plus a two-byte terminator; for example, a
        // 5-character provider name takes (5 + 1) * 2 = 12 bytes from the budget for the next
        // string.
        size -= (providerName.Length + 1) * 2;
        var name = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size -= (name.Length + 1) * 2;
        var displayName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size -= (displayName.Length + 1) * 2;
        var displayUnits = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size     -= (displayUnits.Length + 1) * 2;
        // The two doubles sit directly after the last string, in the order increment and then
        // interval.
        var inc = contentReader.ReadDouble();
        var d = contentReader.ReadDouble();
        buffer.SumCounterId1 = new SumCounterId1 {
          ProviderName = providerName,
          Name = name,
          DisplayName = displayName,
          DisplayUnits = displayUnits,
          Increment = inc,
          IntervalSec = d,
        };
        return;
      }
      case EventId.MeanCounterId2 : {
        var size = contentReader.ReadSize();
        var providerName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size -= (providerName.Length + 1) * 2;
        var name = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size -= (name.Length + 1) * 2;
        var displayName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size -= (displayName.Length + 1) * 2;
        var displayUnits = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
        size     -= (displayUnits.Length + 1) * 2;
        // The layout matches the sum counter, except that the first double is a mean rather than
        // an increment.
        var mean = contentReader.ReadDouble();
        var interval = contentReader.ReadDouble();
        buffer.MeanCounterId2 = new MeanCounterId2 {
          ProviderName = providerName,
          Name = name,
          DisplayName = displayName,
          DisplayUnits = displayUnits,
          Mean = mean,
          IntervalSec = interval,
        };
        return;
      }
      default:
        // Other event IDs are rejected, but the header already read stays in the buffer.
        throw new ArgumentOutOfRangeException();
    }
  }
}
