// Stands in for the worker library's settings key of the Roslyn worker.
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.Roslyn.Host.Integration.Settings;

[SettingsKey(typeof(EnvironmentSettings), "Roslyn analyzers and source generators")]
public class RoslynSettings
{
  [SettingsEntry(true, "Roslyn analyzers and source generators on")]
  public bool RoslynEnabled;

  [SettingsEntry(false, "Roslyn analyzers in solution-wide analysis")]
  public bool UseRoslynInSwea;

  [SettingsEntry(false, "Roslyn's code completion preferred")]
  public bool IsRoslynCompletionPreferred;
}
