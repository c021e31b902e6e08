// Stands in for the profiler libraries' way a snapshot came to be opened.
namespace JetBrains.DotTrace.DataStructures.Other;

public enum SnapshotOpeningScenario
{
  DotTraceViewerApi,
  RiderMenu,
  RiderList
}
