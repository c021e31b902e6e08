// Stands in for the platform's time spans written as numbers of seconds.
using System;

namespace JetBrains.Threading;

public static class TimeSpanThreadingEx
{
  public static TimeSpan Second(this int value) => TimeSpan.FromSeconds(value);
}
