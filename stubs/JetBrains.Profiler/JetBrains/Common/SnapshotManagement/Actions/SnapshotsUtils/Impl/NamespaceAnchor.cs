// Stands in for a namespace of the profiler libraries that part 008 imports without taking a type from it.
namespace JetBrains.Common.SnapshotManagement.Actions.SnapshotsUtils.Impl
{
  internal static class NamespaceAnchor
  {
  }
}
