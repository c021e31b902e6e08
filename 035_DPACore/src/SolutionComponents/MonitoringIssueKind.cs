/*
 * Lists the three monitoring issue kinds: performance hotspot, UI freeze and GC pressure.
 */
namespace DPA.Core.SolutionComponents
{
  public enum MonitoringIssueKind
  {
    PerformanceHotspot,
    UiFreeze,
    GcPressure
  }
}
