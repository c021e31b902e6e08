/*
 * Reports usage statistics on the solution's indexed monitoring settings for counters and metrics.
 * The constructor registers one event log group with two events, and each event carries a total
 * entry count and an enabled entry count. When statistics are requested, GetMetricsAsync reads
 * both indexed settings in a background read bound to the solution context. It counts the entries
 * in each and returns one metric per event.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.Feature.Services.FeaturesStatistics;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.UsageStatistics.FUS.EventLog;
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Settings
{
    [Localizable(false)]
    [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
    public class MonitoringSettingsUsagesCollector : SolutionUsagesCollector
    {
        /// <summary>
        /// Read when metrics are requested, through a binding to the solution's settings context.
        /// </summary>
        private readonly ISettingsStore mySettingsStore;
        private readonly ISolution mySolution;

        /// <summary>
        /// Group returned by GetGroup, which owns both registered events.
        /// </summary>
        private readonly EventLogGroup myGroup;
        /// <summary>
        /// Event for counter settings, recorded as (total entries, enabled entries).
        /// </summary>
        private readonly EventId2<int, int> myСountersCount;
        /// <summary>
        /// Event for metric settings, with the same two fields as the counters event.
        /// </summary>
        private readonly EventId2<int, int> myMetricsCount;

        public MonitoringSettingsUsagesCollector(FeatureUsageLogger featureUsageLogger,
            ISettingsStore settingsStore, [NotNull] ISolution solution)
        {
            mySettingsStore = settingsStore;
            mySolution = solution;
            myGroup = new EventLogGroup("dotnet.dpa.monitoring.settings", "monitoring indexed settings", 1, featureUsageLogger);
            // Both events share these two field definitions, so their payloads always have the
            // same shape and order: total first, enabled second.
            var totalCount = EventFields.Int("total_count", "Total entries count");
            var enabledCount = EventFields.Int("enabled_count", "Enabled entries count");
            myСountersCount =
                myGroup.RegisterEvent("Counters", "Counters settings", totalCount, enabledCount);
            myMetricsCount =
                myGroup.RegisterEvent("Metrics", "Metrics settings", totalCount, enabledCount);
        }

        public override async Task<ISet<MetricEvent>> GetMetricsAsync(Lifetimes.Lifetime lifetime)
        {
            // The counting runs inside a background read tied to the lifetime passed in.
            return await ShellLifetimes.StartBackgroundRead(lifetime, () =>
                {
                    // The binding uses the solution data context for both ends of the range, so
                    // values are read as they apply to this solution.
                    var contextBound = mySettingsStore.BindToContextLive(lifetime, ContextRange.Custom(mySolution.ToDataContext(), mySolution.ToDataContext()));

                    var countersEntry = mySettingsStore.Schema.GetIndexedEntry(MonitoringSettings.CountersExpr);
                    var countersMap = contextBound.EnumIndexedValues(countersEntry);
                    // Each indexed entry counts once toward the total, whatever its value.
                    int countersCount = countersMap.Count;
                    // Each value is cast to bool, so an entry counts as enabled only when its
                    // value is true. For example, three counters of which two are true give (3,
                    // 2).
                    int enabledCountersCount = countersMap.Count(pair => (bool)pair.Value);

                    var metricsEntry = mySettingsStore.Schema.GetIndexedEntry(MonitoringSettings.MetricsExpr);
                    var metricsMap = contextBound.EnumIndexedValues(metricsEntry);
                    int metricsCount = metricsMap.Count;
                    int enabledMetricsCount = metricsMap.Count(pair => (bool)pair.Value);
                    
                    // The set always holds exactly two metrics: counters first, then metrics.
                    return new HashSet<MetricEvent>
                    {
                        myСountersCount.Metric(countersCount, enabledCountersCount),
                        myMetricsCount.Metric(metricsCount, enabledMetricsCount),
                    };
                }, true);
        }

        public override EventLogGroup GetGroup() => myGroup;
    }
}
