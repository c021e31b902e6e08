// Stand-in for the platform's time span shortcuts on numbers.
using System;

namespace JetBrains.Util
{
  public static class TimeSpanEx
  {
    public static TimeSpan Milliseconds(this int value) => TimeSpan.FromMilliseconds(value);

    public static TimeSpan Seconds(this int value) => TimeSpan.FromSeconds(value);

    public static TimeSpan Hour(this int value) => TimeSpan.FromHours(value);
  }
}
