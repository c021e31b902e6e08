// Stands in for the memory profiler libraries' product-wide settings, which its snapshot settings are made from.
using JetBrains.Application.BuildScript.Application;
using JetBrains.Common.Util.Shell;
using JetBrains.Lifetimes;

namespace JetBrains.dotMemory.Core.Settings;

public class DotMemoryProfilerProductSettings
{
  public DotMemoryProfilerProductSettings(Lifetime lifetime, ISettingsFactory settingsFactory, HostInfo hostInfo)
  {
  }
}
