// Stands in for the profiler engine's settings of performance (sampling, tracing, line-by-line) profiling.
using JetBrains.Profiler.Configuration.Info;

namespace JetBrains.Profiler.Windows.Info;

public class PerformanceInfo : IInfo
{
  public MeasureType MeasureType { get; set; }
  public bool StartImmediately { get; set; }

  public MeterKind MeterKind { get; set; }

  public bool UseStackWalkAsyncOnUnixBeforeNetCore31 { get; set; }
}
