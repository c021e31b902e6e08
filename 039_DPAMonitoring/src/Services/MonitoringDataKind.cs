/*
 * Lists the eight kinds that values, events and issues are tagged with.
 */
namespace DPA.Monitoring.Services {
  public enum MonitoringDataKind {
    MemoryUsage,
    CpuUsage,
    Gc,
    GcPressure,
    UiFreeze,
    Hotspot,
    Exception,
    SqlCommandDuration
  }
}
