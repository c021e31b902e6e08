/*
 * Reports the solution's DPA settings as feature-usage metrics. The constructor registers three
 * events in one event log group. GetMetricsAsync reads the solution-bound settings on a background
 * read and emits an enabled-flag metric and a threshold metric for each issue type whose value is
 * present, plus one zone metric. GetGroup hands back that same group so the events and the group
 * stay paired.
 */
#nullable enable
#pragma warning disable CS0436
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.Settings;
using JetBrains.Application.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.Feature.Services.FeaturesStatistics;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.UsageStatistics.FUS.EventLog;
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.Util;

namespace DPA.Core.ShellComponents
{
  [SolutionComponent(InstantiationEx.PrivateScope)]
  [System.ComponentModel.Localizable(false)]
  public class DpaSettingsCollector : SolutionUsagesCollector
  {
    private readonly ISettingsStore mySettingsStore;
    private readonly ISolution mySolution;
    private readonly EventLogGroup myGroup;
    private readonly EventId2<DPA.Core.Model.IssueType, bool> myInspectionEnabled;
    private readonly EventId2<DPA.Core.Model.IssueType, long> myInspectionThreshold;

    /// <summary>
    /// Single boolean event; GetMetricsAsync always reports it as true.
    /// </summary>
    private EventId1<bool> myDpaZoneEnabled;


    public DpaSettingsCollector(FeatureUsageLogger featureUsageLogger, ISettingsStore settingsStore,
      ISolution solution)
    {
      mySettingsStore = settingsStore;
      mySolution = solution;

      myGroup = new EventLogGroup(
        "dotnet.dpa.settings",
        "dpa settings",
        EventLogGroupConfiguration.StableMetadataAndEvents,
        featureUsageLogger);

      // One enum field shared by both per-issue events, so their issue_type_id values line up.
      var issueTypeEnum = EventFields.Enum<DPA.Core.Model.IssueType>("issue_type_id", "IssueType Id");
      myInspectionEnabled = myGroup.RegisterEvent("InspectionEnabled", "Is inspection enabled", issueTypeEnum,
        EventFields.Boolean("isEnabled", "is inspection enabled"));
      myInspectionThreshold =
        myGroup.RegisterEvent("InspectionThreashold", "Thresholds for inspections", issueTypeEnum,
          EventFields.RoundedLong("threshold", "inspection threshold"));
      myDpaZoneEnabled = myGroup.RegisterEvent("DpaZoneEnabled", "Is DPA zone enabled",
        EventFields.Boolean("isEnabled", "is dpa zone enabled"));
    }

    public override async Task<ISet<MetricEvent>> GetMetricsAsync(Lifetime lifetime)
    {
      // The lambda runs under a background read. The same lifetime also scopes the live settings
      // binding below, so both end together.
      return await ShellLifetimes.StartBackgroundRead(lifetime, () =>
      {
        // Both ends of the context range are the solution's data context, so values are read as
        // seen from the solution.
        var boundSettings = mySettingsStore.BindToContextLive(
          lifetime,
          ContextRange.Custom(mySolution.ToDataContext(), mySolution.ToDataContext()));

        var enableInspectionsEntry =
          mySettingsStore.Schema.GetIndexedEntry<DpaSettings, DPA.Core.Model.IssueType, bool>(DpaSettings
            .EnableInspectionsExpr);
        var thresholdsEntry =
          mySettingsStore.Schema.GetIndexedEntry<DpaSettings, DPA.Core.Model.IssueType, long>(DpaSettings
            .ThresholdsExpr);

        // Each IssueType value is visited once per indexed entry, and nulls are dropped before the
        // casts. For example, an issue type with enabled = false and threshold 500 yields
        // InspectionEnabled(type, false) and InspectionThreshold(type, 500), while a type with
        // neither value yields nothing. ToSet then removes equal events.
        return EnumEx.GetValues<DPA.Core.Model.IssueType>().Select(issueType =>
                (issueType, value: boundSettings.GetIndexedValue(enableInspectionsEntry, issueType)))
            .Where(tuple => tuple.value != null)
            .Select(tuple => myInspectionEnabled.Metric(tuple.issueType, (bool) tuple.value!))
            .Concat(
              EnumEx.GetValues<DPA.Core.Model.IssueType>().Select(issueType => (issueType,
                  value: boundSettings.GetIndexedValue(thresholdsEntry, issueType)))
                .Where(tuple => tuple.value != null)
                .Select(tuple => myInspectionThreshold.Metric(tuple.issueType, (long) tuple.value!))
            ).Concat(
              myDpaZoneEnabled.Metric(true))
            .ToSet();
      });
    }

    /// <summary>
    /// Returns the group the events were registered in.
    /// </summary>
    public override EventLogGroup GetGroup()
    {
      return myGroup;
    }

  }

}
