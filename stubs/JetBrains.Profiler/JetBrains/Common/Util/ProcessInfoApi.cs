// Stands in for the profiler libraries' process information API: the high-resolution performance counter timestamp.
using System.Diagnostics;

namespace JetBrains.Common.Util
{
  public static class ProcessInfoApi
  {
    public static long QpcTimestamp => Stopwatch.GetTimestamp();
  }
}
