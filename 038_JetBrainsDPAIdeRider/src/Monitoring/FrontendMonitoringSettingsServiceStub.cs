/*
 * Pushes the monitoring service's counter session settings into the protocol solution model for as
 * long as the given lifetime lasts, so the frontend follows each change.
 */
using DPA.Monitoring.Counters;
using DPA.Monitoring.Services;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class FrontendMonitoringSettingsServiceStub
  {
    public FrontendMonitoringSettingsServiceStub([NotNull] IMonitoringSettingsService monitoringSettingsService,
      [NotNull] DpaProtocolSolution solution, Lifetime lifetime)
    {
      monitoringSettingsService.CounterProtocolSessionSettings.FlowInto(lifetime,
        solution.CounterProtocolSessionSettings);
    }
  }
}
