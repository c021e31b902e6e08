/*
 * Defines the event ids of a debug-output provider and the payload of id 1, which holds the
 * emitting process id and its text.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_Common_DebugOutput.V16
{
  public enum EventId : byte
  {
    StackWalk = 0,
    DebugOutputOpcodeId1 = 1,
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct DebugOutputOpcodeId1 {
    public uint ProcessId;

    public string DebugString;
  }
}
