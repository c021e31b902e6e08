// Stands in for a namespace of the memory profiler's libraries that the memory profiler's UI process imports.
namespace JetBrains.dotMemory.Profiling.v1
{
  internal static class NamespaceAnchor
  {
  }
}
