/*
 * Adapts the protocol solution's monitoring settings to IMonitoringSharedSettings. Four values
 * (start mode, refresh interval, metrics provider info and event counter providers) live in
 * writable properties owned by this class, and FlowInto keeps them filled from the solution for
 * the given lifetime. The inspection switches, thresholds and issue counts are taken from the
 * solution as they are, so this class adds no defaults for them.
 */
using System.Diagnostics.CodeAnalysis;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using DPA.Core;
using DPA.Core.DataCollector;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Protocol.Backend.Monitoring
{
    [UsedImplicitly]
    public class BackendMonitoringSharedSettings : IMonitoringSharedSettings
    {
        public BackendMonitoringSharedSettings([NotNull] DpaProtocolSolution solution, [NotNull] IShellLocks locks, Lifetime lifetime)
        {
            // The target properties come from their initializers, which run before this
            // constructor body, so they already exist when FlowInto starts writing into them. The
            // start mode is converted with an explicit cast to MonitoringStartMode on every
            // update.
            solution.StartMode.FlowInto(lifetime, StartMode, mode => (MonitoringStartMode)mode);
            solution.RefreshInterval.FlowInto(lifetime, RefreshInterval);
            solution.MetricsProviderInfo.FlowInto(lifetime, MetricsProviderInfo);
            solution.EventCountersProviders.FlowInto(lifetime, EventCountersProviders);
            // These read-only values are taken from the solution at construction with no
            // conversion or default of their own.
            IsEnabledKernelProvider = solution.IsEnabledKernelProvider;
            IsEnabledPerformanceHotspotInspection = solution.IsEnabledPerformanceHotspotInspection;
            IsEnabledUiFreezeInspection = solution.IsEnabledUiFreezeInspection;
            IsEnabledGcPressureInspection = solution.IsEnabledGcPressureInspection;
            IsEnabledSqlCommandDurationInspection = solution.IsEnabledSqlCommandDurationInspection;
            SqlCommandDurationInspectionThreshold = solution.SqlCommandDurationInspectionThreshold;
            UiFreezeInspectionThreshold = solution.UiFreezeInspectionThreshold;
            PerformanceHotspotInspectionThreshold = solution.PerformanceHotspotInspectionThreshold;
            GcPressureIssuesCount = solution.GcPressureIssuesCount;
            UiFreezeIssuesCount = solution.UiFreezeIssuesCount;
            PerformanceHotspotIssuesCount = solution.PerformanceHotspotIssuesCount;
        }

        /// <summary>
        /// These hold local defaults until the solution supplies a value: StartMode is Active,
        /// RefreshInterval is 1, and the metrics and counter provider info start as null.
        /// </summary>
        public IProperty<MonitoringStartMode> StartMode { get; } = new Property<MonitoringStartMode>("StartMode", MonitoringStartMode.Active);
        public IReadonlyProperty<bool> IsEnabledKernelProvider { get; }
        public IReadonlyProperty<bool> IsEnabledPerformanceHotspotInspection { get; }
        public IReadonlyProperty<bool> IsEnabledUiFreezeInspection { get; }
        public IReadonlyProperty<bool> IsEnabledGcPressureInspection { get; }
        public IReadonlyProperty<bool> IsEnabledSqlCommandDurationInspection { get; }
        public IReadonlyProperty<System.TimeSpan> SqlCommandDurationInspectionThreshold { get; }
        public IReadonlyProperty<System.TimeSpan> UiFreezeInspectionThreshold { get; }
        public IReadonlyProperty<System.TimeSpan> PerformanceHotspotInspectionThreshold { get; }
        public IReadonlyProperty<int> GcPressureIssuesCount { get; }
        public IReadonlyProperty<int> UiFreezeIssuesCount { get; }
        public IReadonlyProperty<int> PerformanceHotspotIssuesCount { get; }
        public IProperty<int> RefreshInterval { get; } = new Property<int>("RefreshInterval", 1);
        /// <summary>
        /// Null here means no provider information has arrived yet; a value from the solution
        /// overwrites it.
        /// </summary>
        public IProperty<MetricsProviderInfo?> MetricsProviderInfo { get; } = new Property<MetricsProviderInfo?>("MetricsProviderInfo", null);
        public IProperty<CountersProviderInfo[]?> EventCountersProviders { get; } = new Property<CountersProviderInfo[]?>("EventCountersProviders", null);
    }
}
