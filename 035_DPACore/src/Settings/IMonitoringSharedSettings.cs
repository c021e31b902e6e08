/*
 * Holds shared monitoring settings as observable properties. Start mode, refresh interval and
 * provider info are writable IProperty values, while the inspection switches, thresholds and issue
 * counts are read-only. The attributes tie the interface to the Rider model zone and require
 * internal instantiation of derived components.
 */
using System;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Rider.Model;

namespace DPA.Core.Settings
{
  [DerivedComponentsInstantiationRequirement(InstantiationRequirement.NeedsInternal)]
  [ZoneMarker(typeof(IRiderModelZone))]
  public interface IMonitoringSharedSettings
  {
    IProperty<MonitoringStartMode> StartMode { get; }

    IProperty<int> RefreshInterval { get; }
    
    IProperty<MetricsProviderInfo> MetricsProviderInfo { get; }
    
    IProperty<CountersProviderInfo[]> EventCountersProviders { get; }

    /// <summary>
    /// The switches are read-only here, so consumers can observe them but cannot set them through
    /// this interface.
    /// </summary>
    IReadonlyProperty<bool> IsEnabledKernelProvider { get; }
    
    IReadonlyProperty<bool> IsEnabledPerformanceHotspotInspection { get; }
    
    IReadonlyProperty<bool> IsEnabledUiFreezeInspection { get; }
    
    IReadonlyProperty<bool> IsEnabledGcPressureInspection { get; }
    
    IReadonlyProperty<bool> IsEnabledSqlCommandDurationInspection { get; }

    /// <summary>
    /// There are three TimeSpan thresholds, one for each timed inspection. GC pressure has no
    /// threshold, only a count below.
    /// </summary>
    IReadonlyProperty<TimeSpan> SqlCommandDurationInspectionThreshold { get; }
    IReadonlyProperty<TimeSpan> UiFreezeInspectionThreshold { get; }
    IReadonlyProperty<TimeSpan> PerformanceHotspotInspectionThreshold { get; }
    
    /// <summary>
    /// Counts exist for three inspections only; SQL command duration has none.
    /// </summary>
    IReadonlyProperty<int> GcPressureIssuesCount { get; }
    IReadonlyProperty<int> UiFreezeIssuesCount { get; }
    IReadonlyProperty<int> PerformanceHotspotIssuesCount { get; }
  }
}
