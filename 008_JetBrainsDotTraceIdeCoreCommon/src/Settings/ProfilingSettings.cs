/*
 * Declares a settings key under the environment settings root holding one indexed entry that maps
 * integer keys to string values, described by a localized resource string.
 */
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.DotTrace.Ide.Core.Common.Resources;

namespace JetBrains.DotTrace.Ide.Core.Common.Settings
{
  [SettingsKey(typeof(EnvironmentSettings), typeof(Strings), nameof(Strings.ProfilingSettingsSettingDescription))]
  public class ProfilingSettings
  {
    [SettingsIndexedEntry(typeof(Strings), nameof(Strings.ProfilingSettingsSettingDescription))]
    public IIndexedEntry<int, string> Configurations;
  }
}
