// Stands in for a namespace of the host platform that the memory profiler's UI process imports.
namespace JetBrains.Application.StdApplicationUI
{
  internal static class NamespaceAnchor
  {
  }
}
