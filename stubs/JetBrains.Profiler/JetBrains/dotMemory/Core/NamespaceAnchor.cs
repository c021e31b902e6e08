// Stands in for a namespace of the memory profiler's libraries that the UI process imports.
namespace JetBrains.dotMemory.Core
{
  internal static class NamespaceAnchor
  {
  }
}
