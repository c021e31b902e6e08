// Stands in for a namespace of the memory profiler's libraries that the UI process imports.
namespace JetBrains.dotMemory.Presentation
{
  internal static class NamespaceAnchor
  {
  }
}
