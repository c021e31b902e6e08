/*
 * Exposes monitoring settings as reactive properties for the rest of the monitoring code. Values
 * come from two sources: the solution-bound settings store and the counter protocol session
 * settings of the monitoring settings service. All wiring happens in the constructor and lives as
 * long as the lifetime passed in. Flags, thresholds and issue counts are pushed one way from
 * settings into private viewable properties, which are published as read-only. The start mode,
 * refresh interval and provider descriptions are handed out as writable properties taken from or
 * derived from the sources.
 */
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Rider.Model;
using JetBrains.Util;

using System;
using System.Linq;

using DPA.Core.DataCollector;
using DPA.Core.Settings;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Services;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Settings
{
    /// <summary>
    /// Its state is only the properties filled in by the constructor. It has no methods, so changes
    /// reach it only through the bindings made there.
    /// </summary>
    public class MonitoringSharedSettings : IMonitoringSharedSettings
    {
        /// <summary>
        /// Private backing properties are fed from settings and exposed through the read-only
        /// properties below, so consumers can observe these flags but cannot set them.
        /// </summary>
        private readonly ViewableProperty<bool> myIsEnabledKernelProvider = new ViewableProperty<bool>();
        private readonly ViewableProperty<bool> myIsEnabledPerformanceHotspotInspection = new ViewableProperty<bool>();
        private readonly ViewableProperty<bool> myIsEnabledUiFreezeInspection = new ViewableProperty<bool>();
        private readonly ViewableProperty<bool> myIsEnabledGcPressureInspection = new ViewableProperty<bool>();
        private readonly ViewableProperty<bool> myIsEnabledSqlCommandDurationInspection = new ViewableProperty<bool>();

        /// <summary>
        /// Thresholds hold TimeSpan values converted from the second values stored in settings.
        /// </summary>
        private readonly ViewableProperty<TimeSpan> mySqlCommandDurationInspectionThreshold = new ViewableProperty<TimeSpan>();
        private readonly ViewableProperty<TimeSpan> myUiFreezeInspectionThreshold = new ViewableProperty<TimeSpan>();
        private readonly ViewableProperty<TimeSpan> myPerformanceHotspotInspectionThreshold = new ViewableProperty<TimeSpan>();
        
        /// <summary>
        /// Issue counts are copied unchanged from settings.
        /// </summary>
        private readonly ViewableProperty<int> myGcPressureIssuesCount = new ViewableProperty<int>();
        private readonly ViewableProperty<int> myUiFreezeIssuesCount = new ViewableProperty<int>();
        private readonly ViewableProperty<int> myPerformanceHotspotIssuesCount = new ViewableProperty<int>();

        /// <summary>
        /// Unlike the read-only group, these four are typed as writable properties.
        /// </summary>
        public IProperty<MonitoringStartMode> StartMode { get; }
        public IProperty<int> RefreshInterval { get; }
        public IProperty<MetricsProviderInfo> MetricsProviderInfo { get; }
        public IProperty<CountersProviderInfo[]> EventCountersProviders { get; }

        public IReadonlyProperty<bool> IsEnabledKernelProvider => myIsEnabledKernelProvider;
        public IReadonlyProperty<bool> IsEnabledPerformanceHotspotInspection => myIsEnabledPerformanceHotspotInspection;
        public IReadonlyProperty<bool> IsEnabledUiFreezeInspection => myIsEnabledUiFreezeInspection;
        public IReadonlyProperty<bool> IsEnabledGcPressureInspection => myIsEnabledGcPressureInspection;
        public IReadonlyProperty<bool> IsEnabledSqlCommandDurationInspection => myIsEnabledSqlCommandDurationInspection;

        public IReadonlyProperty<TimeSpan> SqlCommandDurationInspectionThreshold => mySqlCommandDurationInspectionThreshold;
        public IReadonlyProperty<TimeSpan> UiFreezeInspectionThreshold => myUiFreezeInspectionThreshold;
        public IReadonlyProperty<TimeSpan> PerformanceHotspotInspectionThreshold => myPerformanceHotspotInspectionThreshold;

        public IReadonlyProperty<int> GcPressureIssuesCount => myGcPressureIssuesCount;
        public IReadonlyProperty<int> UiFreezeIssuesCount => myUiFreezeIssuesCount;
        public IReadonlyProperty<int> PerformanceHotspotIssuesCount => myPerformanceHotspotIssuesCount;

        public MonitoringSharedSettings(Lifetime lifetime,
            ISolution solution,
            ISettingsStore settingsStore,
            IMonitoringSettingsService monitoringSettingService,
            IShellLocks locks)
        {

            // The solution data context is used for both ends of the range, so every value below
            // resolves as it applies to this solution. The binding ends with the lifetime.
            var contextBound = settingsStore.BindToContextLive(lifetime, ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

            // The start mode is exposed as the property returned for the setting itself, not
            // copied into a private field. Its change notifications go through the primary
            // apartment of the shell locks.
            StartMode = contextBound.GetValueProperty2(lifetime, MonitoringSettings.StartModeExpr,
                ApartmentForNotifications.Primary(locks));

            // Recomputed whenever the session settings property changes. The string names the
            // derived property.
            RefreshInterval = monitoringSettingService.CounterProtocolSessionSettings
                .Select("RefreshInterval", settings => settings.RefreshInterval);

            // Wraps the session's metrics arguments together with its time series and histogram
            // limits into one value, rebuilt on each change of the session settings.
            MetricsProviderInfo = monitoringSettingService.CounterProtocolSessionSettings.Select("MetricsProviderInfo",
                    settings =>
                        new MetricsProviderInfo(
                            new MetricCollection(settings.Metrics).MetricsArgs,
                            settings.MaxTimeSeries,
                            settings.MaxHistograms));

            // Each change of the session settings builds a new configuration and snapshots its
            // counter providers into a new array.
            EventCountersProviders = monitoringSettingService.CounterProtocolSessionSettings
                .Select("EventCountersProviders",
                    settings =>
                        new CounterProducerConfiguration(settings).CounterProviders.ToArray());

            // The one-way binding copies each change of the setting into the private property
            // until the lifetime ends; nothing flows back to the store.
            contextBound.GetValueProperty2(lifetime, MonitoringSettings.IsEnabledKernelProviderExpr,
                ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myIsEnabledKernelProvider);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.IsEnabledPerformanceHotspotInspectionExpr,
                ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myIsEnabledPerformanceHotspotInspection);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.IsEnabledUiFreezeInspectionExpr,
                ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myIsEnabledUiFreezeInspection);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.IsEnabledGcPressureInspectionExpr,
                ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myIsEnabledGcPressureInspection);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.IsEnabledSqlCommandDurationInspectionExpr,
                ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myIsEnabledSqlCommandDurationInspection);

            // The setting holds a number of seconds, converted on each change. For example, a
            // stored 3 becomes a TimeSpan of three seconds.
            contextBound.GetValueProperty2(lifetime, MonitoringSettings.SqlCommandDurationInspectionThresholdExpr,
                    ApartmentForNotifications.Primary(locks))
                .Select("SqlCommandDurationInspectionThreshold", threshold => TimeSpan.FromSeconds(threshold))
                .BindOneWay(lifetime, mySqlCommandDurationInspectionThreshold);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.UiFreezeInspectionThresholdExpr,
                    ApartmentForNotifications.Primary(locks))
                .Select("UiFreezeInspectionThreshold", threshold => TimeSpan.FromSeconds(threshold))
                .BindOneWay(lifetime, myUiFreezeInspectionThreshold);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.PerformanceHotspotInspectionThresholdExpr,
                    ApartmentForNotifications.Primary(locks))
                .Select("PerformanceHotspotInspectionThreshold", threshold => TimeSpan.FromSeconds(threshold))
                .BindOneWay(lifetime, myPerformanceHotspotInspectionThreshold);

            // Issue count settings bind without conversion.
            contextBound.GetValueProperty2(lifetime, MonitoringSettings.GcPressureIssuesCountExpr,
                    ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myGcPressureIssuesCount);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.UiFreezeIssuesCountExpr,
                    ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myUiFreezeIssuesCount);

            contextBound.GetValueProperty2(lifetime, MonitoringSettings.PerformanceHotspotIssuesCountExpr,
                    ApartmentForNotifications.Primary(locks))
                .BindOneWay(lifetime, myPerformanceHotspotIssuesCount);
        }
    }
}
