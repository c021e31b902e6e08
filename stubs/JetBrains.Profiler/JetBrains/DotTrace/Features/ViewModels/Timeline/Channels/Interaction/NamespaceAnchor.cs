// Stands in for a namespace of the profiler libraries that part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.ViewModels.Timeline.Channels.Interaction
{
  internal static class NamespaceAnchor
  {
  }
}
