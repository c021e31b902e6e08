using DPA.Monitoring.Services;

namespace JetBrains.DPA.Monitoring.Avalonia.ViewModel
{
  /// <summary>
  /// View model of the monitoring tool window: the monitoring data the window shows.
  /// </summary>
  public class MonitoringVm
  {
    public MonitoringVm(MonitoringDataContainer dataContainer) => DataContainer = dataContainer;

    public MonitoringDataContainer DataContainer { get; }
  }
}
