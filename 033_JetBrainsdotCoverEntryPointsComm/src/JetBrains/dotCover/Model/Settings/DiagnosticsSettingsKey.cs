// Coverage settings: diagnostics of the coverage backend and profiler core.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.Model.Settings
{
  /// <summary>
  /// The entries live under CommonSettings, and each one has a paired expression for typed access.
  /// </summary>
  [SettingsKey(typeof(CommonSettings), typeof(Strings), nameof(Strings.CoverageAnalysis))]
  public class DiagnosticsSettingsKey
  {
    /// <summary>
    /// This entry and the two workspace host entries below it default to off.
    /// </summary>
    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool KeepIntermediateResults;
    public static readonly Expression<Func<DiagnosticsSettingsKey, bool>> KeepIntermediateResultsExpression = key => key.KeepIntermediateResults;

    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool EnableWorkspaceHostLogging;
    public static readonly Expression<Func<DiagnosticsSettingsKey, bool>> EnableWorkspaceHostLoggingExpression = key => key.EnableWorkspaceHostLogging;

    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool EnableWorkspaceHostDebug;
    public static readonly Expression<Func<DiagnosticsSettingsKey, bool>> EnableWorkspaceHostDebugExpression = key => key.EnableWorkspaceHostDebug;

    /// <summary>
    /// The profiler core's log preferences are kept as text, and they read as "Off" until the user
    /// sets them.
    /// </summary>
    [SettingsEntry("Off", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string CoreLogPreferencesString;
    public static readonly Expression<Func<DiagnosticsSettingsKey, string>> CoreLogPreferencesStringExpression = key => key.CoreLogPreferencesString;
  }
}
