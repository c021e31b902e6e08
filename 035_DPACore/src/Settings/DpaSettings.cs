/*
 * Declares the analysis settings as one key under the environment settings root. Each field's
 * attribute gives its default and description. The static expressions name each entry in a typed
 * way, so callers can refer to an entry without spelling its name as a string. The indexed entries
 * hold one value per key, keyed either by issue type or by filter text.
 */
using System;
using System.Linq.Expressions;
using DPA.Core.Model;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace DPA.Core.Settings
{
  /// <summary>
  /// The analysis settings: whether it runs, what the indicator and highlightings show, the thresholds and filters, and
  /// when inspections turn themselves off.
  /// </summary>
  [SettingsKey(typeof(EnvironmentSettings), "Dynamic program analysis")]
  public class DpaSettings
  {
    /// <summary>
    /// On by default, so analysis runs even when nothing has been stored for this entry.
    /// </summary>
    [SettingsEntry(true, "Whether dynamic program analysis runs")]
    public bool IsEnabled;

    [SettingsEntry(true, "Whether it also runs under the debugger")]
    public bool IsEnabledInDebug;

    [SettingsEntry(false, "Whether the indicator shows processing")]
    public bool IsShowProcessingEnabled;

    [SettingsEntry(true, "Whether issues are highlighted in the code")]
    public bool IsHighlightingsOn;

    [SettingsEntry(true, "Whether SQL inspections turn off for unsupported providers")]
    public bool IsSqlAutoDisable;

    [SettingsEntry(true, "Whether a lack of collector resources is notified")]
    public bool IsInsufficientResourceEtwNotificationEnabled;

    /// <summary>
    /// Turns on the automatic switch-off, whose trigger is set by the two frame values below. The
    /// three flags that follow record, per inspection, that a switch-off happened.
    /// </summary>
    [SettingsEntry(true, "Whether ASP.NET inspections turn off when events come too often")]
    public bool IsOnAutoDisableAspInspections;

    /// <summary>
    /// These start false and, per their descriptions, record a switch-off rather than a user
    /// choice. Controller actions, handlers and view components each have their own flag.
    /// </summary>
    [SettingsEntry(false, "Whether the controller action inspection was turned off for too many events")]
    public bool IsAutoDisabledAspControllerActionDuration;

    [SettingsEntry(false, "Whether the handler inspection was turned off for too many events")]
    public bool IsAutoDisabledAspHandlerDuration;

    [SettingsEntry(false, "Whether the view component inspection was turned off for too many events")]
    public bool IsAutoDisabledAspViewComponentDuration;

    /// <summary>
    /// Read together with the frame size below: 1000 events in a 500 ms frame is a rate of 2000
    /// events per second.
    /// </summary>
    [SettingsEntry(1000, "Events per frame over which ASP.NET inspections turn off")]
    public int AutoDisableAspInspectionsEventsPerFrameCount;

    /// <summary>
    /// Given in milliseconds, so the default frame is half a second.
    /// </summary>
    [SettingsEntry(500, "Frame size in milliseconds for counting ASP.NET events")]
    public int AutoDisableAspInspectionsFrameSize;

    [SettingsEntry(true, "Whether ASP.NET issues expire")]
    public bool AspIssuesOutdateTimeoutEnable;

    /// <summary>
    /// Counted in days per its description and paired with the switch above. At the default, an
    /// ASP.NET issue expires after 7 days, which is 168 hours.
    /// </summary>
    [SettingsEntry(7, "Days after which ASP.NET issues expire")]
    public int AspIssuesOutdateTimeout;

    /// <summary>
    /// Indexed by IssueType, so each issue type has its own switch here and its own threshold entry
    /// below.
    /// </summary>
    [SettingsIndexedEntry("Inspections turned on, by issue type")]
    public IIndexedEntry<IssueType, bool> EnableInspections;

    [SettingsIndexedEntry("Thresholds, by issue type")]
    public IIndexedEntry<IssueType, long> Thresholds;

    /// <summary>
    /// Keyed by filter text with a bool per filter, so a filter can be kept but turned off. Include
    /// and exclude are separate entries, so the same text can appear in both.
    /// </summary>
    [SettingsIndexedEntry("Filters that include code in analysis, with whether each is on")]
    public IIndexedEntry<string, bool> IncludeFilters;

    [SettingsIndexedEntry("Filters that exclude code from analysis, with whether each is on")]
    public IIndexedEntry<string, bool> ExcludeFilters;

    /// <summary>
    /// Each expression selects one field, and its result type matches that field, so renaming or
    /// retyping a field means changing its expression too.
    /// </summary>
    public static readonly Expression<Func<DpaSettings, bool>> IsEnabledExpr = key => key.IsEnabled;
    public static readonly Expression<Func<DpaSettings, bool>> IsEnabledInDebugExpr = key => key.IsEnabledInDebug;
    public static readonly Expression<Func<DpaSettings, bool>> IsShowProcessingEnabledExpr = key => key.IsShowProcessingEnabled;
    public static readonly Expression<Func<DpaSettings, bool>> IsHighlightingsOnExpr = key => key.IsHighlightingsOn;
    public static readonly Expression<Func<DpaSettings, bool>> IsSqlAutoDisableExpr = key => key.IsSqlAutoDisable;
    public static readonly Expression<Func<DpaSettings, bool>> IsInsufficientResourceEtwNotificationEnabledExpr = key => key.IsInsufficientResourceEtwNotificationEnabled;
    public static readonly Expression<Func<DpaSettings, bool>> IsOnAutoDisableAspInspectionsExpr = key => key.IsOnAutoDisableAspInspections;
    public static readonly Expression<Func<DpaSettings, bool>> IsAutoDisabledAspControllerActionDurationExpr = key => key.IsAutoDisabledAspControllerActionDuration;
    public static readonly Expression<Func<DpaSettings, bool>> IsAutoDisabledAspHandlerDurationExpr = key => key.IsAutoDisabledAspHandlerDuration;
    public static readonly Expression<Func<DpaSettings, bool>> IsAutoDisabledAspViewComponentDurationExpr = key => key.IsAutoDisabledAspViewComponentDuration;
    public static readonly Expression<Func<DpaSettings, int>> AutoDisableAspInspectionsEventsPerFrameCountExpr = key => key.AutoDisableAspInspectionsEventsPerFrameCount;
    public static readonly Expression<Func<DpaSettings, int>> AutoDisableAspInspectionsFrameSizeExpr = key => key.AutoDisableAspInspectionsFrameSize;
    public static readonly Expression<Func<DpaSettings, bool>> AspIssuesOutdateTimeoutEnableExpr = key => key.AspIssuesOutdateTimeoutEnable;
    public static readonly Expression<Func<DpaSettings, int>> AspIssuesOutdateTimeoutExpr = key => key.AspIssuesOutdateTimeout;
    public static readonly Expression<Func<DpaSettings, IIndexedEntry<IssueType, bool>>> EnableInspectionsExpr = key => key.EnableInspections;
    public static readonly Expression<Func<DpaSettings, IIndexedEntry<IssueType, long>>> ThresholdsExpr = key => key.Thresholds;
    public static readonly Expression<Func<DpaSettings, IIndexedEntry<string, bool>>> IncludeFiltersExpr = key => key.IncludeFilters;
    public static readonly Expression<Func<DpaSettings, IIndexedEntry<string, bool>>> ExcludeFiltersExpr = key => key.ExcludeFilters;
  }
}
