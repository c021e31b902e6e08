// Stands in for the memory profiler GUI's common services namespace, which its applications import.
namespace JetBrains.dotMemory.Avalonia.GUI.Common.Services
{
  internal static class NamespaceAnchor
  {
  }
}
