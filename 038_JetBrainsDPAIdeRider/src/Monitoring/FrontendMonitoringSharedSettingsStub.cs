/*
 * Mirrors each shared monitoring setting from the backend settings object into the matching
 * property of the protocol solution model. This covers the start mode, refresh interval, provider
 * lists, inspection switches, thresholds and issue counts. All bindings are made once in the
 * constructor and last until the given lifetime ends. Values move one way only, from the settings
 * object to the protocol model.
 */
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class FrontendMonitoringSharedSettingsStub
  {
    public FrontendMonitoringSharedSettingsStub([NotNull] IMonitoringSharedSettings monitoringSharedSettings,
      [NotNull] DpaProtocolSolution solution, Lifetime lifetime)
    {
      // StartMode alone uses FlowIntoRd with a converter to the protocol's start mode (same order),
      // while every other setting uses plain FlowInto.
      monitoringSharedSettings.StartMode.FlowIntoRd(lifetime, solution.StartMode, arg => (ProtocolMonitoringStartMode) arg);
      // Each binding is independent of the others, so one can be added or reordered freely as long
      // as the source and target value types match.
      monitoringSharedSettings.RefreshInterval.FlowInto(lifetime, solution.RefreshInterval);
      monitoringSharedSettings.MetricsProviderInfo.FlowInto(lifetime, solution.MetricsProviderInfo);
      monitoringSharedSettings.EventCountersProviders.FlowInto(lifetime, solution.EventCountersProviders);
      monitoringSharedSettings.IsEnabledKernelProvider.FlowInto(lifetime, solution.IsEnabledKernelProvider);
      monitoringSharedSettings.IsEnabledPerformanceHotspotInspection.FlowInto(lifetime,
        solution.IsEnabledPerformanceHotspotInspection);
      monitoringSharedSettings.IsEnabledUiFreezeInspection.FlowInto(lifetime, solution.IsEnabledUiFreezeInspection);
      monitoringSharedSettings.IsEnabledGcPressureInspection.FlowInto(lifetime, solution.IsEnabledGcPressureInspection);
      monitoringSharedSettings.IsEnabledSqlCommandDurationInspection.FlowInto(lifetime,
        solution.IsEnabledSqlCommandDurationInspection);
      monitoringSharedSettings.SqlCommandDurationInspectionThreshold.FlowInto(lifetime,
        solution.SqlCommandDurationInspectionThreshold);
      monitoringSharedSettings.UiFreezeInspectionThreshold.FlowInto(lifetime, solution.UiFreezeInspectionThreshold);
      monitoringSharedSettings.PerformanceHotspotInspectionThreshold.FlowInto(lifetime,
        solution.PerformanceHotspotInspectionThreshold);
      // The three issue counts go to the frontend alongside the inspection switches and thresholds
      // above, each bound to the protocol property of the same name.
      monitoringSharedSettings.GcPressureIssuesCount.FlowInto(lifetime, solution.GcPressureIssuesCount);
      monitoringSharedSettings.UiFreezeIssuesCount.FlowInto(lifetime, solution.UiFreezeIssuesCount);
      monitoringSharedSettings.PerformanceHotspotIssuesCount.FlowInto(lifetime,
        solution.PerformanceHotspotIssuesCount);
    }
  }
}
