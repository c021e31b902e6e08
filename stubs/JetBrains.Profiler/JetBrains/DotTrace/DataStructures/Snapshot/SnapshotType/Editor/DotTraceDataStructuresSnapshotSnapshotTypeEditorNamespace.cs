// Stands in for the profiler libraries' namespace JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Editor, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Editor
{
  public static class DotTraceDataStructuresSnapshotSnapshotTypeEditorNamespace
  {
  }
}
