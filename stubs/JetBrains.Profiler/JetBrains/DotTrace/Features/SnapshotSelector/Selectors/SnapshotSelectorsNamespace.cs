// Stands in for the profiler libraries' snapshot selectors namespace, which part 008 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.SnapshotSelector.Selectors
{
  public static class SnapshotSelectorsNamespace
  {
  }
}
