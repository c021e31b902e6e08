/*
 * Maps monitoring data kinds to timeline event kinds, so the session data container can place them
 * in its event journal.
 */
using DPA.Monitoring.DataTypes;
using JetBrains.Common.Timeline.Framework.Interface.EventJournal;

namespace DPA.Monitoring.Services
{
  public static class Extensions
  {
    public static EventKind? ToEventKind(this MonitoringDataKind kind)
    {
      // Any kind not listed yields null, and the callers then skip the timeline.
      return kind switch
      {
        MonitoringDataKind.MemoryUsage => EventKinds.MemoryUsage,
        MonitoringDataKind.CpuUsage => EventKinds.CpuUsage,
        MonitoringDataKind.Gc => EventKinds.Gc,
        MonitoringDataKind.GcPressure => EventKinds.GcPressure,
        MonitoringDataKind.UiFreeze => EventKinds.UiFreeze,
        MonitoringDataKind.Hotspot => EventKinds.Hotspot,
        _ => null
      };
    }
  }
}
