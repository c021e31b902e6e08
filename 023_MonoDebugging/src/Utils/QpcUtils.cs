/*
 * Converts between DateTime/TimeSpan ticks, which are 100 ns units, and Stopwatch ticks, using a
 * factor computed once when the type is loaded.
 */
using System;
using System.Diagnostics;

namespace Mono.Debugging.Utils
{
  // https://docs.microsoft.com/en-us/windows/win32/api/profileapi/nf-profileapi-queryperformancecounter
  public static class QpcUtils
  {
    /// <summary>
    /// Holds DateTime ticks per Stopwatch tick. Example: a Stopwatch.Frequency of 3,000,000 Hz
    /// gives about 3.33, so one second (10,000,000 DateTime ticks) maps to 3,000,000 Stopwatch
    /// ticks.
    /// </summary>
    private static readonly double ourTickFrequency = CalculateTickFrequency();
    

    public static long ToQpcTicks(this TimeSpan timespan)
      => DateTimeTicksToQpcTicks(timespan.Ticks);

    public static long DateTimeTicksToQpcTicks(long datetimeTicks)
    {
      // datetime: 100ns
      // Stopwatch.Frequency in Hz, typically 10Mhz
      return (long)(datetimeTicks / ourTickFrequency); // must equal (DateTimeTicks / TimeSpan.TicksPerSecond) * Stopwatch.Frequency;
    }
    
    public static long QpcTicksToDateTimeTicks(long qpcTicks)
    {
      return (long)(qpcTicks * ourTickFrequency);
    }

    public static double QpcTicksToMs(long qpcTicks)
      => qpcTicks * 1000D / Stopwatch.Frequency;

    private static double CalculateTickFrequency()
    {
      if (!Stopwatch.IsHighResolution)
        return 1.0;
      return 10000000.0 / Stopwatch.Frequency;
    }
  }
}
