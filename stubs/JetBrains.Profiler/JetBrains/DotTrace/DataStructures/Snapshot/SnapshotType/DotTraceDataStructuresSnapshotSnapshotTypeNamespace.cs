// Stands in for the profiler libraries' namespace JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType
{
  public static class DotTraceDataStructuresSnapshotSnapshotTypeNamespace
  {
  }
}
