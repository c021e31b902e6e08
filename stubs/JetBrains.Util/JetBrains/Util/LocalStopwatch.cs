// Stand-in for the platform's allocation-free stopwatch.
using System.Diagnostics;

namespace JetBrains.Util
{
  public readonly struct LocalStopwatch
  {
    private readonly long myStart;

    private LocalStopwatch(long start) => myStart = start;

    public static LocalStopwatch StartNew() => new LocalStopwatch(Stopwatch.GetTimestamp());

#if NETFRAMEWORK
    public long ElapsedMilliseconds => (Stopwatch.GetTimestamp() - myStart) * 1000 / Stopwatch.Frequency;
#else
    public long ElapsedMilliseconds => (long) Stopwatch.GetElapsedTime(myStart).TotalMilliseconds;
#endif
  }
}
