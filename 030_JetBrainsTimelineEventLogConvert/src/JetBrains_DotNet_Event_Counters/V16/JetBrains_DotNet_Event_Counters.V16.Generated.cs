/*
 * Defines the event ids and payloads of a counter provider. Both payloads share the four naming
 * strings and IntervalSec. They differ only in their value field: Mean for id 2 and Increment for
 * id 1. Code reading them can therefore treat the naming fields alike for both.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DotNet_Event_Counters.V16
{
  public enum EventId : byte
  {
    StackWalk = 0,
    SumCounterId1 = 1,
    MeanCounterId2 = 2,
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct MeanCounterId2 {
    public string ProviderName;

    public string Name;

    public string DisplayName;

    public string DisplayUnits;

    public double Mean;

    public double IntervalSec;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct SumCounterId1 {
    public string ProviderName;

    public string Name;

    public string DisplayName;

    public string DisplayUnits;

    public double Increment;

    public double IntervalSec;
  }
}
