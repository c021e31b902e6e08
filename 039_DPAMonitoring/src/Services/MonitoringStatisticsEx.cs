/*
 * Maps data kinds to the issue kinds used by the monitoring statistics.
 */
using DPA.Core.SolutionComponents;
using DPA.Monitoring.DataTypes;

namespace DPA.Monitoring.Services
{
  public static class MonitoringStatisticsEx
  {
    public static MonitoringIssueKind? ToStatisticsKind(this MonitoringDataKind dataKind)
    {
      switch (dataKind)
      {
        case MonitoringDataKind.UiFreeze: return MonitoringIssueKind.UiFreeze;
        case MonitoringDataKind.Hotspot: return MonitoringIssueKind.PerformanceHotspot;
        case MonitoringDataKind.GcPressure: return MonitoringIssueKind.GcPressure;
        // Every other kind, including MemoryUsage, CpuUsage and Gc, yields null.
        default: return null;
      }
    }
  }
}
