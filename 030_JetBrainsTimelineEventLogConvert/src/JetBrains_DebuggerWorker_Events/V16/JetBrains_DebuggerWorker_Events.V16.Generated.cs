using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DebuggerWorker_Events.V16
{
  /// <summary>
  /// Break and continue come in pairs, and the gap between their timestamps is how long the
  /// debugger kept the process paused.
  /// </summary>
  public enum EventId : byte
  {
    StackWalk = 0,
    DebuggerBreakId1 = 1,
    DebuggerContinueId2 = 2,
  }

  /// <summary>
  /// Pack=1 puts timestamp straight after the 4-byte process ID at offset 4, giving a 12-byte
  /// record instead of the 16 that natural alignment would give.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DebuggerBreakId1 {
    /// <summary>
    /// The ETW Process ID. NOTE: This is the OS process ID, not the CLR Process ID which might be different (Windows Sub-system for Linux)
    /// </summary>
    public uint processId;

    public ulong timestamp;
  }

  /// <summary>
  /// Same 12-byte layout as DebuggerBreakId1, so both ends of a pause are read the same way.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DebuggerContinueId2 {
    /// <summary>
    /// The ETW Process ID. NOTE: This is the OS process ID, not the CLR Process ID which might be different (Windows Sub-system for Linux)
    /// </summary>
    public uint processId;

    public ulong timestamp;
  }
}
