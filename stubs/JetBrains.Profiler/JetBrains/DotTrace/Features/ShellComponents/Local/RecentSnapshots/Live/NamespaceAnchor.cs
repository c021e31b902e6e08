// Stands in for a namespace of the profiler libraries that part 008 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.ShellComponents.Local.RecentSnapshots.Live
{
  internal static class NamespaceAnchor
  {
  }
}
