// Coverage settings: coverage highlighting in the editor.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.Model.Settings
{
  /// <summary>
  /// Editor highlighting entries; the mode is stored as text and paired with an expression like
  /// every other entry.
  /// </summary>
  [SettingsKey(typeof(CommonSettings), typeof(Strings), nameof(Strings.CoverageAnalysis))]
  public class EditorSettingsKey
  {
    /// <summary>
    /// Highlighting is on by default.
    /// </summary>
    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool HighlightingEnabled;
    public static readonly Expression<Func<EditorSettingsKey, bool>> HighlightingEnabledExpression = key => key.HighlightingEnabled;

    /// <summary>
    /// The default text "MarkersAndFullLine" is the name of HighlightingModeSerializer.Default.
    /// HighlightingModeSerializer.ParseOrGetDefault therefore turns an unset entry into that
    /// member, and it turns unreadable text such as "Gutter" into the same member.
    /// </summary>
    [SettingsEntry("MarkersAndFullLine", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string HighlightingModeString;
    public static readonly Expression<Func<EditorSettingsKey, string>> HighlightingModeStringExpression = key => key.HighlightingModeString;

    /// <summary>
    /// Defaults to on; test results are taken into account in the highlighting colours.
    /// </summary>
    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool ConsiderUnitTestResultsInHighlightingColors;
    public static readonly Expression<Func<EditorSettingsKey, bool>> ConsiderUnitTestResultsInHighlightingColorsExpression = key => key.ConsiderUnitTestResultsInHighlightingColors;

    /// <summary>
    /// Shaped markers default to off.
    /// </summary>
    [SettingsEntry(false, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool UseShapedMarkers;
    public static readonly Expression<Func<EditorSettingsKey, bool>> UseShapedMarkersExpression = key => key.UseShapedMarkers;

    /// <summary>
    /// The document coverage indicator defaults to on.
    /// </summary>
    [SettingsEntry(true, typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public bool ShowDocumentCoverageIndicator;
    public static readonly Expression<Func<EditorSettingsKey, bool>> ShowDocumentCoverageIndicatorExpression = key => key.ShowDocumentCoverageIndicator;
  }
}
