// Stands in for the host platform's help topic ids.

namespace JetBrains.Application.Help;

public sealed class HelpId
{
  private HelpId(string value) => Value = value;

  public string Value { get; }

  public static implicit operator HelpId(string value) => new(value);

  public override string ToString() => Value;

  public const string RiderProfiler_Session_ClosureAllocation = "Dpa_ClosureAllocation";
  public const string RiderProfiler_Session_LohAllocation = "Dpa_LohAllocation";
  public const string RiderProfiler_Session_SohAllocation = "Dpa_SohAllocation";
  public const string RiderProfiler_Session_SqlCommandCount = "Dpa_SqlCommandCount";
  public const string RiderProfiler_Session_SqlRecordCount = "Dpa_SqlRecordCount";
  public const string RiderProfiler_Session_SqlConnectionsCount = "Dpa_SqlConnectionsCount";
  public const string RiderProfiler_Session_SqlCommandDuration = "Dpa_SqlCommandDuration";
  public const string RiderProfiler_Session_AspControllerActionDuration = "Dpa_AspControllerActionDuration";
  public const string RiderProfiler_Session_AspHandlerDuration = "Dpa_AspHandlerDuration";
  public const string RiderProfiler_Session_AspViewComponentDuration = "Dpa_AspViewComponentDuration";
  public const string DotCoverContinuousTesting = "Continuous_Testing";
  public const string DotCoverEditor = "Coverage_Editor";
  public const string DotCover_Options_Filtering = "Coverage_Filtering";
  public const string DotCover_GeneralSettings = "Coverage_General";
  public const string dotTrace = "Profiler";
  public const string dotTracePreferences = "Profiler_Preferences";
  public const string DpaHelpFiltering = "Dpa_Filtering";
  public const string DpaIssuesToolWindow = "Dpa_IssuesToolWindow";
  public const string Dpa_Sql = "Dpa_Sql";
  public const string DpaAspAnalysisSettings = "Dpa_Asp_Options";
  public const string MonitoringTriggerEtw = "Monitoring_TriggerEtw";
  public const string Counters = "Monitoring_Counters";
  public const string CountersDoc = "Monitoring_CountersDoc";
}
