/*
 * Decodes one debugger-worker event into a shared buffer. The system header is read first, and its
 * event ID selects a fixed-layout payload, which is read unaligned into the matching field.
 * Unknown IDs throw.
 */
using System;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DebuggerWorker_Events.V16;

namespace DPA.Core.DataCollector.Dal.V2.DebuggerWorkerEvents;

public class Parser : IParser<OneEventBuffer> {
  public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer) {
    buffer.SystemData = contentReader.ReadUnaligned<SystemData>();
    switch (buffer.EventId) {
      case EventId.StackWalk:
        buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
        return;
      case EventId.DebuggerBreakId1:
        // Break and continue payloads have a fixed size, so no length prefix is read.
        buffer.DebuggerBreakId1 = contentReader.ReadUnaligned<DebuggerBreakId1>();
        return;
      case EventId.DebuggerContinueId2:
        buffer.DebuggerContinueId2 = contentReader.ReadUnaligned<DebuggerContinueId2>();
        return;
      default:
        // When this throws, the buffer already holds the newly read header.
        throw new ArgumentOutOfRangeException();
    }
  }
}
