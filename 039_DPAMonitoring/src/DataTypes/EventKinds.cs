/*
 * Defines six journal event kinds with ids 1 to 6 and maps monitoring data kinds to the subset of
 * them that has a matching journal kind.
 */
using System;
using DPA.Monitoring.Services;
using JetBrains.Common.Timeline.Framework.Interface.EventJournal;

namespace DPA.Monitoring.DataTypes;

public static class EventKinds
{
  public static readonly EventKind MemoryUsage = EventKind.Create(1, true);
  public static readonly EventKind CpuUsage = EventKind.Create(2, true);
  public static readonly EventKind Gc = EventKind.Create(3, false);
  public static readonly EventKind GcPressure = EventKind.Create(4, false);
  public static readonly EventKind UiFreeze = EventKind.Create(5, false);
  public static readonly EventKind Hotspot = EventKind.Create(6, false);


  /// <summary>
  /// Only GcPressure, UiFreeze and Hotspot have a mapping; every other value throws
  /// NotSupportedException.
  /// </summary>
  public static EventKind FromMonitoringDataKind(MonitoringDataKind kind) =>
    kind switch
    {
      MonitoringDataKind.GcPressure => GcPressure,
      MonitoringDataKind.UiFreeze => UiFreeze,
      MonitoringDataKind.Hotspot => Hotspot,
      _ => throw new NotSupportedException()
    };
}
