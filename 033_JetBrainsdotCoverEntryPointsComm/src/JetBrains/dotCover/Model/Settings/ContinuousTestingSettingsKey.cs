// Coverage settings: continuous testing: triggers, build and run modes, shadow copy.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.Model.Settings
{
  /// <summary>
  /// Each public field below is one stored entry whose default is the first argument of its
  /// SettingsEntry attribute, and each paired static expression names that entry with a typed
  /// lambda instead of a string.
  /// </summary>
  [SettingsKey(typeof(CommonSettings), typeof(Strings), nameof(Strings.CoverageAnalysis))]
  public class ContinuousTestingSettingsKey
  {
    /// <summary>
    /// Both triggers, on build and on save, are off until the user turns them on.
    /// </summary>
    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool TriggerOnBuild;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, bool>> TriggerOnBuildExpression = key => key.TriggerOnBuild;

    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool TriggerOnSave;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, bool>> TriggerOnSaveExpression = key => key.TriggerOnSave;

    /// <summary>
    /// The build mode is stored as text, not as an enum value, so the store holds a name; a key
    /// that was never written reads as "TestProjects".
    /// </summary>
    [SettingsEntry("TestProjects", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string BuildModeString;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, string>> BuildModeStringExpression = key => key.BuildModeString;

    /// <summary>
    /// The run mode is stored as text in the same way as the build mode; it defaults to "RunAll".
    /// </summary>
    [SettingsEntry("RunAll", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string RunModeString;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, string>> RunModeStringExpression = key => key.RunModeString;

    /// <summary>
    /// This entry and the highlighting entry below it default to on.
    /// </summary>
    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool CoverTestsWithoutCoverageInfo;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, bool>> CoverTestsWithoutCoverageInfoExpression = key => key.CoverTestsWithoutCoverageInfo;

    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool HighlightContinuousTestingSessionAutomatically;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, bool>> HighlightContinuousTestingSessionAutomaticallyExpression = key => key.HighlightContinuousTestingSessionAutomatically;

    /// <summary>
    /// Shadow copying of all files defaults to off.
    /// </summary>
    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool ShadowCopyAllFiles;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, bool>> ShadowCopyAllFilesExpression = key => key.ShadowCopyAllFiles;

    /// <summary>
    /// Defaults to "*.*", a mask that matches every file name that has a dot.
    /// </summary>
    [SettingsEntry("*.*", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string ShadowCopyCustomFileMask;
    public static readonly Expression<Func<ContinuousTestingSettingsKey, string>> ShadowCopyCustomFileMaskExpression = key => key.ShadowCopyCustomFileMask;
  }
}
