// Stands in for the profiler libraries' namespace JetBrains.DotTrace.DataStructures.Tracker, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.Tracker
{
  public static class DotTraceDataStructuresTrackerNamespace
  {
  }
}
