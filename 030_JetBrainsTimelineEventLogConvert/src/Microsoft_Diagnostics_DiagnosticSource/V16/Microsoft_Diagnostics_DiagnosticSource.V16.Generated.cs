/*
 * Defines the event ids and payloads of activity start and stop events, which share ActivityId as
 * their common key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource.V16
{
  public enum EventId : byte
  {
    StackWalk = 0,
    Activity1StartId1 = 1,
    Activity1StopId2 = 2,
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct Activity1StartId1 {
    public Guid ActivityId;

    public ushort Count;

    /// <summary>
    /// The dictionary is a reference type, so the struct holds only a reference to it. Pack=1 does
    /// not affect how its entries are stored.
    /// </summary>
    public Dictionary<String,String> Arguments;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct Activity1StopId2 {
    public Guid ActivityId;
  }
}
