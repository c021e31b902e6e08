/*
 * Exposes the counter protocol session settings as a JetBrains.DataFlow property that consumers
 * can observe.
 */
namespace DPA.Monitoring.Services {
  using DPA.Monitoring.Counters;
  using JetBrains.DataFlow;

  public interface IMonitoringSettingsService
  {
    IProperty<CounterProtocolSessionSettings> CounterProtocolSessionSettings { get; }

  }
}
