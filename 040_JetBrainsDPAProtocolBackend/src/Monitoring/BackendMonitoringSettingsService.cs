/*
 * Mirrors the solution's counter-session settings into a property of its own, so monitoring code
 * reads them through IMonitoringSettingsService. The constructor wires the flow once, and the
 * lifetime bounds it.
 */
using DPA.Monitoring;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Services;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Util;
using JetBrains.Annotations;

namespace JetBrains.DPA.Protocol.Backend.Monitoring
{
  [UsedImplicitly]
  public class BackendMonitoringSettingsService : IMonitoringSettingsService
  {
    public IProperty<CounterProtocolSessionSettings> CounterProtocolSessionSettings { get; } = (IProperty<CounterProtocolSessionSettings>) new Property<CounterProtocolSessionSettings>("CounterProtocolSessionSettings");

    public BackendMonitoringSettingsService(DpaProtocolSolution solution, Lifetime lifetime)
    {
      // Values flow one way, from the solution into this property, and only while lifetime is
      // alive.
      PropertyBridgeEx.FlowInto<CounterProtocolSessionSettings>(solution.CounterProtocolSessionSettings, lifetime, this.CounterProtocolSessionSettings);
    }
  }
}
