// Stands in for the profiler libraries' kinds of snapshot folders.
namespace JetBrains.Common.SnapshotManagement.Actions;

public enum SnapshotFolderType
{
  Trace,
  Memory
}
