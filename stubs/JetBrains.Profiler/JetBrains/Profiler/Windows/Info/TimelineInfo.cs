// Stands in for the profiler engine's settings of timeline profiling.
using JetBrains.Profiler.Configuration.Info;

namespace JetBrains.Profiler.Windows.Info;

public class TimelineInfo : IInfo
{
  public bool ProfileNative { get; set; }
  public bool StartImmediately { get; set; }

  public bool EnableNativeAllocations { get; set; }

  public bool EnableSampleNativeAllocations { get; set; }

  public bool LoadPdb { get; set; }

  public bool AllowBackgroundLoadPdb { get; set; }

  public int SamplesPerSec { get; set; }

  public bool EnableDebugOutput { get; set; }

  public bool EnableTpl { get; set; }
}
