using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.DotTrace.Ide.Rider.Settings
{
  /// <summary>
  /// Settings of the profiler tool window's views that are kept between sessions.
  /// </summary>
  [SettingsKey(typeof(EnvironmentSettings), null, null)]
  public class RiderIntegrationViewOptions
  {
    [SettingsEntry(false, null, "Show the hot spots beside the call tree")]
    public bool ShowTopMethods;

    [SettingsEntry(true, null, "Show the disk management tab")]
    public bool ShowDiskManagementTab;
  }
}
