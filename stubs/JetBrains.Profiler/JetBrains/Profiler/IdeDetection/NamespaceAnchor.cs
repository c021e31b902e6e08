// Stands in for a namespace of the memory profiler's libraries that the UI process imports.
namespace JetBrains.Profiler.IdeDetection
{
  internal static class NamespaceAnchor
  {
  }
}
