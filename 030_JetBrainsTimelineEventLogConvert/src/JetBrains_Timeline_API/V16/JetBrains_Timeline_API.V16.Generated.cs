/*
 * Defines the event ids of a timeline API provider and the payloads of its begin events. Ids 1 and
 * 5 share an identical Id, Data and Color layout, and ids 3 and 6 share a payload that holds only
 * Id.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_Timeline_API.V16
{
  public enum EventId : byte
  {
    StackWalk = 0,
    EventBeginId1 = 1,
    EventEndId2 = 2,
    FrameBeginId3 = 3,
    FrameEndId4 = 4,
    EventBeginWId5 = 5,
    FrameBeginWId6 = 6,
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct EventBeginId1 {
    public string Id;

    public string Data;

    /// <summary>
    /// Color is carried as a raw 32-bit unsigned value, with no conversion in this struct.
    /// </summary>
    public uint Color;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct EventBeginWId5 {
    public string Id;

    public string Data;

    public uint Color;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FrameBeginId3 {
    public string Id;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct FrameBeginWId6 {
    public string Id;
  }
}
