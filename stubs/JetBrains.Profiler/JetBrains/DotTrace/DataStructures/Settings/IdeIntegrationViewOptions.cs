// Stands in for the profiler libraries' settings key of the IDE integration's views.
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.DotTrace.DataStructures.Settings;

[SettingsKey(typeof(EnvironmentSettings), null, null)]
public class IdeIntegrationViewOptions
{
  [SettingsEntry(true, null, "Show only the snapshots of the open solution's processes")]
  public bool FilterSnapshotsBySolution;
}
