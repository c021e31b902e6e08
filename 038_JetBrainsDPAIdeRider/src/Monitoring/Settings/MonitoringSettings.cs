/*
 * Declares the monitoring settings schema and installs a default layer for it. MonitoringSettings
 * holds indexed entries keyed by counter provider name, plus scalar entries whose attribute values
 * are the schema defaults. The static expression fields let other code bind to one entry through a
 * typed lambda rather than a string. MonitoringDefaultSettings, a shell component, fills the
 * default mount point. It registers each listed counter provider as disabled together with its
 * GUID, then sets the kernel provider and inspection switches depending on whether the process
 * runs under Windows.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using DPA.Monitoring.Counters;
using DPA.Core.Settings;
using DPA.Monitoring.Resources;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.Implementation;
using JetBrains.DataFlow;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Settings
{
  /// <summary>Settings for DPA</summary>
  [SettingsKey(typeof(Missing), typeof(Strings), nameof(Strings.Settings_Description))]
  public class MonitoringSettings
  {
    /// <summary>
    /// Keyed by counter provider name. InitDefaultSettings writes false here for each of the nine
    /// providers it lists, so none of them starts enabled.
    /// </summary>
    [SettingsIndexedEntry(typeof(Strings), nameof(Strings.Settings_Counters_Description))]
    public IIndexedEntry<string, bool> Counters;

    /// <summary>
    /// Keyed by the same provider names as Counters, each mapped to that provider's ProviderGuid.
    /// The default layer fills both indexed entries with the same nine keys.
    /// </summary>
    [SettingsIndexedEntry(typeof(Strings), nameof(Strings.Settings_CounterProvidersGuids_Description))]
    public IIndexedEntry<string, Guid> CounterProvidersGuids;

    /// <summary>
    /// InitDefaultSettings writes no keys into this entry, so it holds only what other settings
    /// layers put there.
    /// </summary>
    [SettingsIndexedEntry(typeof(Strings), nameof(Strings.Settings_Metric_Description))]
    public IIndexedEntry<string, bool> Metrics;

    /// <summary>Seconds</summary>
    [SettingsEntry((int) 1, typeof(Strings), nameof(Strings.Settings_RefreshInterval_Description))]
    public int CountersRefreshInterval;

    /// <summary>Count in seconds.</summary>
    [SettingsEntry((int) 1000, typeof(Strings), nameof(Strings.Settings_MaxTimeSeries_Description))]
    public int MaxTimeSeries;

    /// <summary>Count in seconds.</summary>
    [SettingsEntry((int) 10, typeof(Strings), nameof(Strings.Settings_MaxHistograms_Description))]
    public int MaxHistograms;

    /// <summary>
    /// The attribute supplies the defaults for StartMode (Active) and ToolwindowAutoOpen (false).
    /// The default layer does not override either of them.
    /// </summary>
    [SettingsEntry(MonitoringStartMode.Active, typeof(Strings), nameof(Strings.Settings_MonitoringStartMode_Description))]
    public MonitoringStartMode StartMode;

    /// <summary>
    /// SettingsToProtocolExporter keeps this value in sync with the protocol property of the same
    /// name.
    /// </summary>
    [SettingsEntry(false, typeof(Strings), nameof(Strings.Settings_MonitoringAutoOpenDescription))]
    public bool ToolwindowAutoOpen;

    /// <summary>
    /// The attribute default is true, but InitDefaultSettings writes this entry explicitly: true
    /// under Windows and false elsewhere. The same holds for the three inspection switches that
    /// follow.
    /// </summary>
    [SettingsEntry(true, typeof(Strings), nameof(Strings.MonitoringSettings_IsEnabledKernelProvider))]
    public bool IsEnabledKernelProvider;

    [SettingsEntry(true, typeof(Strings), nameof(Strings.MonitoringSettings_IsEnabledPerformanceHotspotInspection))]
    public bool IsEnabledPerformanceHotspotInspection;

    [SettingsEntry(true, typeof(Strings), nameof(Strings.MonitoringSettings_IsEnabledUiFreezeInspection))]
    public bool IsEnabledUiFreezeInspection;

    [SettingsEntry(true, typeof(Strings), nameof(Strings.MonitoringSettings_IsEnabledGcPressureInspection))]
    public bool IsEnabledGcPressureInspection;

    /// <summary>
    /// Written false in both platform branches of InitDefaultSettings, matching its attribute
    /// default.
    /// </summary>
    [SettingsEntry(false, typeof(Strings), nameof(Strings.MonitoringSettings_IsEnabledSqlCommandDurationInspection))]
    public bool IsEnabledSqlCommandDurationInspection;

    /// <summary>
    /// Stored as a double with a default of 1.0; this threshold belongs to the SQL command duration
    /// switch above.
    /// </summary>
    [SettingsEntry(1.0, typeof(Strings), nameof(Strings.MonitoringSettings_SqlCommandDurationInspectionThreshold))]
    public double SqlCommandDurationInspectionThreshold;

    /// <summary>
    /// Defaults to int.MaxValue, unlike the UI freeze count (10) and the hotspot count (5) below.
    /// </summary>
    [SettingsEntry(int.MaxValue, typeof(Strings), nameof(Strings.MonitoringSettings_GcPressureIssuesCount))]
    public int GcPressureIssuesCount;
    
    [SettingsEntry(10, typeof(Strings), nameof(Strings.MonitoringSettings_UiFreezeIssuesCount))]
    public int UiFreezeIssuesCount;
    
    [SettingsEntry(0, typeof(Strings), nameof(Strings.MonitoringSettings_UiFreezeInspectionThreshold))]
    public double UiFreezeInspectionThreshold;
    
    /// <summary>
    /// The hotspot count defaults to 5 and its threshold to 0.1; the default layer changes neither.
    /// </summary>
    [SettingsEntry(5, typeof(Strings), nameof(Strings.MonitoringSettings_PerformanceHotspotIssuesCount))]
    public int PerformanceHotspotIssuesCount;
    
    [SettingsEntry(0.1d, typeof(Strings), nameof(Strings.MonitoringSettings_PerformanceHotspotInspectionThreshold))]
    public double PerformanceHotspotInspectionThreshold;


    /// <summary>
    /// Each expression selects exactly one field, and the entry is identified through that field.
    /// Code such as SettingsToProtocolExporter passes these to GetValueProperty2 or SetValue. If a
    /// field is renamed, its lambda must still select that field.
    /// </summary>
    public static readonly Expression<Func<MonitoringSettings, IIndexedEntry<string, bool>>> CountersExpr = key => key.Counters;

    public static readonly Expression<Func<MonitoringSettings, IIndexedEntry<string, Guid>>> CounterProvidersGuidsExpr = key => key.CounterProvidersGuids;

    public static readonly Expression<Func<MonitoringSettings, IIndexedEntry<string, bool>>> MetricsExpr = key => key.Metrics;

    public static readonly Expression<Func<MonitoringSettings, int>> CountersRefreshIntervalExpr = key => key.CountersRefreshInterval;

    public static readonly Expression<Func<MonitoringSettings, int>> MaxTimeSeriesExpr = key => key.MaxTimeSeries;

    public static readonly Expression<Func<MonitoringSettings, int>> MaxHistogramsExpr = key => key.MaxHistograms;

    public static readonly Expression<Func<MonitoringSettings, MonitoringStartMode>> StartModeExpr = key => key.StartMode;

    public static readonly Expression<Func<MonitoringSettings, bool>> ToolwindowAutoOpenExpr = key => key.ToolwindowAutoOpen;
    
    public static readonly Expression<Func<MonitoringSettings, bool>> IsEnabledKernelProviderExpr = key => key.IsEnabledKernelProvider;
    
    public static readonly Expression<Func<MonitoringSettings, bool>> IsEnabledPerformanceHotspotInspectionExpr = key => key.IsEnabledPerformanceHotspotInspection;
    
    public static readonly Expression<Func<MonitoringSettings, bool>> IsEnabledUiFreezeInspectionExpr = key => key.IsEnabledUiFreezeInspection;
    
    public static readonly Expression<Func<MonitoringSettings, bool>> IsEnabledGcPressureInspectionExpr = key => key.IsEnabledGcPressureInspection;

    public static readonly Expression<Func<MonitoringSettings, bool>> IsEnabledSqlCommandDurationInspectionExpr = key => key.IsEnabledSqlCommandDurationInspection;

    public static readonly Expression<Func<MonitoringSettings, double>> SqlCommandDurationInspectionThresholdExpr = key => key.SqlCommandDurationInspectionThreshold;

    public static readonly Expression<Func<MonitoringSettings, int>> GcPressureIssuesCountExpr = key => key.GcPressureIssuesCount;

    public static readonly Expression<Func<MonitoringSettings, int>> UiFreezeIssuesCountExpr = key => key.UiFreezeIssuesCount;

    public static readonly Expression<Func<MonitoringSettings, double>> UiFreezeInspectionThresholdExpr = key => key.UiFreezeInspectionThreshold;

    public static readonly Expression<Func<MonitoringSettings, int>> PerformanceHotspotIssuesCountExpr = key => key.PerformanceHotspotIssuesCount;

    public static readonly Expression<Func<MonitoringSettings, double>> PerformanceHotspotInspectionThresholdExpr = key => key.PerformanceHotspotInspectionThreshold;
  }

  /// <summary>
  /// Supplies the built-in default layer for MonitoringSettings; the base class receives the schema
  /// and logger and calls InitDefaultSettings with the mount point to fill.
  /// </summary>
  [ShellComponent]
  internal class MonitoringDefaultSettings : HaveDefaultSettings<MonitoringSettings>
  {
    public MonitoringDefaultSettings(
      [NotNull] ISettingsSchema settingsSchema,
      [NotNull] ILogger logger)
      : base(settingsSchema, logger)
    {
    }

    /// <summary>
    /// Writes indexed entries first, then the platform-dependent switches. Each SetIndexedValue
    /// call adds one key-value pair to the indexed entry chosen by the lambda.
    /// </summary>
    public override void InitDefaultSettings(ISettingsStorageMountPoint mountPoint)
    {
      // All nine known counter providers are registered with false, so no provider's counters are
      // on by default.
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.SystemRuntimeProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.MicrosoftAspNetCoreHostingProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.MicrosoftAspNetCoreHttpConnectionsProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.MicrosoftAspNetCoreServerKestrelProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.SystemNetHttpProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.SystemNetNameResolutionProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.SystemNetSecurityProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.SystemNetSocketsProvider.ProviderName, false);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.Counters, CountersProviders.MicrosoftEntityFrameworkCoreProvider.ProviderName, false);
      
      // The same nine provider names are mapped to their GUIDs, keeping this key set identical to
      // the one written to Counters above.
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.SystemRuntimeProvider.ProviderName, CountersProviders.SystemRuntimeProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.MicrosoftAspNetCoreHostingProvider.ProviderName, CountersProviders.MicrosoftAspNetCoreHostingProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.MicrosoftAspNetCoreHttpConnectionsProvider.ProviderName, CountersProviders.MicrosoftAspNetCoreHttpConnectionsProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.MicrosoftAspNetCoreServerKestrelProvider.ProviderName, CountersProviders.MicrosoftAspNetCoreServerKestrelProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.SystemNetHttpProvider.ProviderName, CountersProviders.SystemNetHttpProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.SystemNetNameResolutionProvider.ProviderName, CountersProviders.SystemNetNameResolutionProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.SystemNetSecurityProvider.ProviderName, CountersProviders.SystemNetSecurityProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.SystemNetSocketsProvider.ProviderName, CountersProviders.SystemNetSocketsProvider.ProviderGuid);
      SetIndexedValue(mountPoint,(MonitoringSettings key) => key.CounterProvidersGuids, CountersProviders.MicrosoftEntityFrameworkCoreProvider.ProviderName, CountersProviders.MicrosoftEntityFrameworkCoreProvider.ProviderGuid);

      // On Windows the kernel provider and the hotspot, UI freeze and GC pressure inspections
      // default to on. On other platforms all four default to off. The SQL command duration
      // inspection is off in both branches.
      if (PlatformUtil.IsRunningUnderWindows)
      {
        SetValue(mountPoint, MonitoringSettings.IsEnabledKernelProviderExpr, true);
        SetValue(mountPoint, MonitoringSettings.IsEnabledPerformanceHotspotInspectionExpr, true);
        SetValue(mountPoint, MonitoringSettings.IsEnabledUiFreezeInspectionExpr, true);
        SetValue(mountPoint, MonitoringSettings.IsEnabledGcPressureInspectionExpr, true);
        SetValue(mountPoint, MonitoringSettings.IsEnabledSqlCommandDurationInspectionExpr, false);
      }
      else
      {
        SetValue(mountPoint, MonitoringSettings.IsEnabledKernelProviderExpr, false);
        SetValue(mountPoint, MonitoringSettings.IsEnabledPerformanceHotspotInspectionExpr, false);
        SetValue(mountPoint, MonitoringSettings.IsEnabledUiFreezeInspectionExpr, false);
        SetValue(mountPoint, MonitoringSettings.IsEnabledGcPressureInspectionExpr, false);
        SetValue(mountPoint, MonitoringSettings.IsEnabledSqlCommandDurationInspectionExpr, false);
      }
    }

    /// <summary>
    /// Display name of this default layer, read from the resource strings.
    /// </summary>
    public override string Name => Strings.Settings_Default_Name;
  }
}
