// Stands in for a namespace of the profiler libraries that part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.Common.UI.Timeline.ModelObjects
{
  internal static class NamespaceAnchor
  {
  }
}
