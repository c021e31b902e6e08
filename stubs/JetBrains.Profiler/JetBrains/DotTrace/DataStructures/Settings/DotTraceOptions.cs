// Stands in for the profiler libraries' settings key of the general profiler options.
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.DotTrace.DataStructures.Settings;

[SettingsKey(typeof(EnvironmentSettings), null, null)]
public class DotTraceOptions
{
  [SettingsEntry(false, null, "Use the cross-platform viewer")]
  public bool UseCrossPlatformViewer;
}
