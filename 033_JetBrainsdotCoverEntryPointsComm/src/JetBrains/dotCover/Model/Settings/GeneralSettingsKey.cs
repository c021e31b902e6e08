// Coverage settings: general options.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.Model.Settings
{
  /// <summary>
  /// The general coverage entries, each paired with its typed expression.
  /// </summary>
  [SettingsKey(typeof(CommonSettings), typeof(Strings), nameof(Strings.CoverageAnalysis))]
  public class GeneralSettingsKey
  {
    /// <summary>
    /// The status bar indicator and the use of NGen images both default to on.
    /// </summary>
    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool ShowStatusBarIndicator;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> ShowStatusBarIndicatorExpression = key => key.ShowStatusBarIndicator;

    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool UseNGenImages;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> UseNGenImagesExpression = key => key.UseNGenImages;

    /// <summary>
    /// The default "AfterFirstRun" is the text that ToolWindowActivationModeSerializer.Serialize
    /// gives for ToolWindowActivationMode.AfterFirstRun, because Serialize uses the member's name.
    /// </summary>
    [SettingsEntry("AfterFirstRun", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string ToolWindowActivationModeString;
    public static readonly Expression<Func<GeneralSettingsKey, string>> ToolWindowActivationModeStringExpression = key => key.ToolWindowActivationModeString;
  }
}
