/*
 * Reads a session start record in a fixed order: seven 16-bit fields that form a UTC date and
 * time, followed by a 64-bit value kept as QpcSyncTime.
 */
using System;
using DPA.Core.DataCollector;
using ChunkedRingBufferStreamingSection = DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace JetBrains.Debugger.DebugInjector;

public struct SessionStartInfo
{
  public SessionStartInfo(ChunkedRingBufferStreamingSection.StreamChunkedRingBufferSection reader)
  {
    var year = reader.ReadInt16();
    var month = reader.ReadInt16();
    var day = reader.ReadInt16();
    var hour = reader.ReadInt16();
    var minute = reader.ReadInt16();
    var second = reader.ReadInt16();
    var milliseconds = reader.ReadInt16();
    // Field values that do not form a valid date make the DateTime constructor throw
    // ArgumentOutOfRangeException.
    SessionStartDateTime = new DateTime(year, month, day, hour, minute, second, milliseconds, DateTimeKind.Utc);
    // Read after the date fields, so the writer must use the same order.
    QpcSyncTime = reader.ReadInt64();
  }

  public DateTime SessionStartDateTime { get; }
  public long QpcSyncTime { get; }
}
