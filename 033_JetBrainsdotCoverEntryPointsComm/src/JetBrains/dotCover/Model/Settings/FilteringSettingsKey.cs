// Coverage settings: runtime filters, each list stored as JSON.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.Model.Settings
{
  /// <summary>
  /// Each entry holds one filter list as JSON text, in the form that FilterEntriesSerializer writes
  /// and reads.
  /// </summary>
  [SettingsKey(typeof(CommonSettings), typeof(Strings), nameof(Strings.CoverageAnalysis))]
  public class FilteringSettingsKey
  {
    /// <summary>
    /// The default "[]" makes FilterEntriesSerializer.ParseOrGetEmpty return an empty list, so no
    /// assemblies are excluded until the user adds one.
    /// </summary>
    [SettingsEntry("[]", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string ExcludedAssembliesString;
    public static readonly Expression<Func<FilteringSettingsKey, string>> ExcludedAssembliesStringExpression = key => key.ExcludedAssembliesString;

    /// <summary>
    /// The excluded attributes list uses the same JSON format and the same empty-array default as
    /// the excluded assemblies list.
    /// </summary>
    [SettingsEntry("[]", typeof(Strings), nameof(Strings.CoverageAnalysis))]
    public string ExcludedAttributesString;
    public static readonly Expression<Func<FilteringSettingsKey, string>> ExcludedAttributesStringExpression = key => key.ExcludedAttributesString;
  }
}
