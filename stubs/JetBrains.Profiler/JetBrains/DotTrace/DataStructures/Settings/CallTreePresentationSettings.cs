// Stands in for the profiler libraries' settings key of the call tree's presentation.
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.DotTrace.DataStructures.Settings;

[SettingsKey(typeof(EnvironmentSettings), null, null)]
public class CallTreePresentationSettings
{
  [SettingsEntry(false, null, "Group the call tree by thread")]
  public bool GroupByThread;
}
