// Stands in for the profiler engine's settings of memory profiling.
using JetBrains.Profiler.Configuration.Info;

namespace JetBrains.Profiler.Windows.Info;

public class MemoryInfo : IInfo
{
  public Collect CollectAllocations { get; set; }

  public bool CollectFinalizers { get; set; }
}
