/*
 * Provides the monitoring UI texts, each read through a resource manager that is replaced whenever
 * the application culture changes. The static constructor subscribes to culture changes and, on
 * each change, stores a lazily built manager for the new instance, or clears the field when there
 * is none. ResourceManager falls back to an error manager while the field is null, so lookups
 * always go through some manager. Choice formats text with the current manager's choice formatter.
 */
#pragma warning disable 282

namespace DPA.Monitoring.Resources {
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using JetBrains.Application.I18n;
  using JetBrains.DataFlow;
  using JetBrains.Lifetimes;
  using JetBrains.Util;
  
  /// <summary>
  /// DebuggerNonUserCode makes debuggers treat these members as non-user code, so stepping through
  /// them is skipped.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class Strings {
    private static readonly JetBrains.Util.ILogger ourLog = JetBrains.Util.Logging.Logger.GetLogger("DPA.Monitoring.Resources.Strings");
    /// <summary>
    /// Stays null until the culture Change handler sets it, and again after any change with no
    /// instance. The Lazy wrapper delays CreateResourceManager until the first string is read, so a
    /// culture switch followed by no lookup costs nothing.
    /// </summary>
    private static global::System.Lazy<global::JetBrains.Application.I18n.JetResourceManager> ourResourceManager;
    
    /// <summary>
    /// Lifetime.Eternal never ends, so this handler stays attached and every later culture change
    /// replaces ourResourceManager.
    /// </summary>
    static Strings() {
      JetBrains.Application.I18n.CultureContextComponent.Instance.Change.Advise(JetBrains.Lifetimes.Lifetime.Eternal,
        args => {
          // A change without a new value and a change whose new value is null are handled the same
          // way: both clear the manager below.
          var instance = args.HasNew ? args.New : null;
          if (instance != null)
          {
            // The lambda captures this change's instance, so each Lazy builds its manager from
            // that instance, using this assembly's resources under the Strings base name.
            ourResourceManager = new global::System.Lazy<JetBrains.Application.I18n.JetResourceManager>(() => instance.CreateResourceManager(@"DPA.Monitoring.Resources.Strings", typeof(Strings).Assembly));
          }
          else
          {
            // With no manager, ResourceManager returns ErrorJetResourceManager.Instance until a
            // later change sets one.
            ourResourceManager = null;
          }
        });
    }
    
    /// <summary>
    /// EditorBrowsable Advanced hides the property from default code completion in editors that
    /// honour the attribute.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::JetBrains.Application.I18n.JetResourceManager ResourceManager {
      get {
        // The field is read once into a local, so a culture change on another thread between the
        // null check and .Value cannot cause a null dereference; the first .Value on a given Lazy
        // creates its manager.
        var formatter = ourResourceManager;
        return (formatter != null) ? formatter.Value : ErrorJetResourceManager.Instance;
      }
    }
    
    /// <summary>
    /// ChoiceFormatter is passed to string.Format as the IFormatProvider, so the placeholders in
    /// format are filled from args under that formatter's rules.
    /// </summary>
    public static string Choice(string format, params object[] args) {
      var formatter = ResourceManager.ChoiceFormatter;
      // Without a choice formatter the result is the literal "???" rather than formatted text.
      if (formatter == null) return "???";
      return string.Format(formatter, format, args);
    }
    
    /// <summary>
    /// Every text property below reads ResourceManager again on each get and calls GetString with a
    /// key equal to its own name. The text therefore follows the current culture, but a caller that
    /// keeps a returned string will not see later culture changes.
    /// </summary>
    public static string OptionsPage_Counters {
      get { return ResourceManager.GetString("OptionsPage_Counters"); }
    }
    
    public static string OptionsPage_Monitoring {
      get { return ResourceManager.GetString("OptionsPage_Monitoring"); }
    }
    
    public static string OptionsPage_CounterProviders {
      get { return ResourceManager.GetString("OptionsPage_CounterProviders"); }
    }
    
    public static string OptionsPage_AddCounterProvider {
      get { return ResourceManager.GetString("OptionsPage_AddCounterProvider"); }
    }
    
    /// <summary>
    /// Adding a text means adding a property in this pattern and a resource entry whose key matches
    /// the property name exactly.
    /// </summary>
    public static string Settings_Description {
      get { return ResourceManager.GetString("Settings_Description"); }
    }
    
    public static string Settings_Counters_Description {
      get { return ResourceManager.GetString("Settings_Counters_Description"); }
    }
    
    public static string Settings_CounterProvidersGuids_Description {
      get { return ResourceManager.GetString("Settings_CounterProvidersGuids_Description"); }
    }
    
    public static string OptionsPage_Add {
      get { return ResourceManager.GetString("OptionsPage_Add"); }
    }
    
    public static string OptionsPage_Edit {
      get { return ResourceManager.GetString("OptionsPage_Edit"); }
    }
    
    public static string Settings_Metric_Description {
      get { return ResourceManager.GetString("Settings_Metric_Description"); }
    }
    
    public static string Settings_RefreshInterval_Description {
      get { return ResourceManager.GetString("Settings_RefreshInterval_Description"); }
    }
    
    public static string OptionsPage_RefreshInterval {
      get { return ResourceManager.GetString("OptionsPage_RefreshInterval"); }
    }
    
    public static string OptionsPage_MetricProviders {
      get { return ResourceManager.GetString("OptionsPage_MetricProviders"); }
    }
    
    public static string OptionsPage_AddMetricProvider {
      get { return ResourceManager.GetString("OptionsPage_AddMetricProvider"); }
    }
    
    public static string Settings_Default_Name {
      get { return ResourceManager.GetString("Settings_Default_Name"); }
    }
    
    public static string OptionsPage_Seconds {
      get { return ResourceManager.GetString("OptionsPage_Seconds"); }
    }
    
    public static string Settings_MaxTimeSeries_Description {
      get { return ResourceManager.GetString("Settings_MaxTimeSeries_Description"); }
    }
    
    public static string Settings_MaxHistograms_Description {
      get { return ResourceManager.GetString("Settings_MaxHistograms_Description"); }
    }
    
    /// <summary>
    /// No arguments are applied here, so if one of these texts holds placeholders, the caller must
    /// format it, for example through Choice.
    /// </summary>
    public static string MemorySnapshotHandler_CollectingMemorySnapshot {
      get { return ResourceManager.GetString("MemorySnapshotHandler_CollectingMemorySnapshot"); }
    }
    
    public static string Session_StartingPerformanceProfiler {
      get { return ResourceManager.GetString("Session_StartingPerformanceProfiler"); }
    }
    
    public static string Session_AttachingPerformanceProfiler {
      get { return ResourceManager.GetString("Session_AttachingPerformanceProfiler"); }
    }
    
    public static string Session_CollectingPerformanceSnapshot {
      get { return ResourceManager.GetString("Session_CollectingPerformanceSnapshot"); }
    }
    
    public static string OptionsPage_LearnMore {
      get { return ResourceManager.GetString("OptionsPage_LearnMore"); }
    }
    
    public static string Settings_MonitoringStartMode_Description {
      get { return ResourceManager.GetString("Settings_MonitoringStartMode_Description"); }
    }
    
    public static string OptionsPage_MonitoringMode {
      get { return ResourceManager.GetString("OptionsPage_MonitoringMode"); }
    }
    
    /// <summary>
    /// The three StartMode texts are separate keys, and nothing here ties them to an enum, so
    /// renaming a mode means changing its property and its resource key together.
    /// </summary>
    public static string OptionsPage_StartMode_AlwaysOn {
      get { return ResourceManager.GetString("OptionsPage_StartMode_AlwaysOn"); }
    }
    
    public static string OptionsPage_StartMode_OnlyDuringDebug {
      get { return ResourceManager.GetString("OptionsPage_StartMode_OnlyDuringDebug"); }
    }
    
    public static string OptionsPage_StartMode_AlwaysOff {
      get { return ResourceManager.GetString("OptionsPage_StartMode_AlwaysOff"); }
    }
    
    public static string Settings_PerformanceProfilingMode_Description {
      get { return ResourceManager.GetString("Settings_PerformanceProfilingMode_Description"); }
    }
    
    public static string OptionsPage_Validation_ValueShouldNotBeEmpty {
      get { return ResourceManager.GetString("OptionsPage_Validation_ValueShouldNotBeEmpty"); }
    }
    
    public static string OptionsPage_Validation_ValueShouldBeValidNonEmptyGUID {
      get { return ResourceManager.GetString("OptionsPage_Validation_ValueShouldBeValidNonEmptyGUID"); }
    }
    
    public static string OptionsPage_ProviderConfiguration {
      get { return ResourceManager.GetString("OptionsPage_ProviderConfiguration"); }
    }
    
    public static string OptionsPage_ProviderGuid {
      get { return ResourceManager.GetString("OptionsPage_ProviderGuid"); }
    }
    
    public static string OptionsPage_Behavior {
      get { return ResourceManager.GetString("OptionsPage_Behavior"); }
    }
    
    public static string Settings_MonitoringAutoOpenDescription {
      get { return ResourceManager.GetString("Settings_MonitoringAutoOpenDescription"); }
    }
    
    /// <summary>
    /// MonitoringSettings_ and OptionsPage_ prefixes are only part of the key strings; the code
    /// groups them in no other way.
    /// </summary>
    public static string MonitoringSettings_IsEnabledKernelProvider {
      get { return ResourceManager.GetString("MonitoringSettings_IsEnabledKernelProvider"); }
    }
    
    public static string MonitoringSettings_IsEnabledUiFreezeInspection {
      get { return ResourceManager.GetString("MonitoringSettings_IsEnabledUiFreezeInspection"); }
    }
    
    public static string MonitoringSettings_IsEnabledPerformanceHotspotInspection {
      get { return ResourceManager.GetString("MonitoringSettings_IsEnabledPerformanceHotspotInspection"); }
    }
    
    public static string MonitoringSettings_IsEnabledGcPressureInspection {
      get { return ResourceManager.GetString("MonitoringSettings_IsEnabledGcPressureInspection"); }
    }
    
    public static string MonitoringSettings_IsEnabledSqlCommandDurationInspection {
      get { return ResourceManager.GetString("MonitoringSettings_IsEnabledSqlCommandDurationInspection"); }
    }
    
    public static string MonitoringSettings_SqlCommandDurationInspectionThreshold {
      get { return ResourceManager.GetString("MonitoringSettings_SqlCommandDurationInspectionThreshold"); }
    }
    
    public static string MonitoringOptionPageTitle {
      get { return ResourceManager.GetString("MonitoringOptionPageTitle"); }
    }
    
    public static string OptionsPage_Providers {
      get { return ResourceManager.GetString("OptionsPage_Providers"); }
    }
    
    public static string OptionsPage_WindowsKernelProvider {
      get { return ResourceManager.GetString("OptionsPage_WindowsKernelProvider"); }
    }
    
    public static string OptionsPage_Inspections {
      get { return ResourceManager.GetString("OptionsPage_Inspections"); }
    }
    
    public static string OptionsPage_PerformanceHotspot {
      get { return ResourceManager.GetString("OptionsPage_PerformanceHotspot"); }
    }
    
    public static string OptionsPage_UiFreeze {
      get { return ResourceManager.GetString("OptionsPage_UiFreeze"); }
    }
    
    public static string OptionsPage_GcPressure {
      get { return ResourceManager.GetString("OptionsPage_GcPressure"); }
    }
    
    public static string OptionsPage_WindowsKernelProviderWarning {
      get { return ResourceManager.GetString("OptionsPage_WindowsKernelProviderWarning"); }
    }
    
    public static string OptionsPage_PerformanceHotspot_DisabledTooltip {
      get { return ResourceManager.GetString("OptionsPage_PerformanceHotspot_DisabledTooltip"); }
    }
    
    public static string MonitoringSettings_GcPressureIssuesCount {
      get { return ResourceManager.GetString("MonitoringSettings_GcPressureIssuesCount"); }
    }
    
    public static string MonitoringSettings_UiFreezeIssuesCount {
      get { return ResourceManager.GetString("MonitoringSettings_UiFreezeIssuesCount"); }
    }
    
    public static string MonitoringSettings_PerformanceHotspotIssuesCount {
      get { return ResourceManager.GetString("MonitoringSettings_PerformanceHotspotIssuesCount"); }
    }
    
    /// <summary>
    /// The threshold texts end the list; they are read the same way as every entry above.
    /// </summary>
    public static string MonitoringSettings_UiFreezeInspectionThreshold {
      get { return ResourceManager.GetString("MonitoringSettings_UiFreezeInspectionThreshold"); }
    }
    
    public static string MonitoringSettings_PerformanceHotspotInspectionThreshold {
      get { return ResourceManager.GetString("MonitoringSettings_PerformanceHotspotInspectionThreshold"); }
    }
  }
}
