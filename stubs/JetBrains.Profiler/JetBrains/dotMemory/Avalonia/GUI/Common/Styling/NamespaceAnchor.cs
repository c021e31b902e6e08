// Stands in for the memory profiler GUI's common styling namespace, which its applications import.
namespace JetBrains.dotMemory.Avalonia.GUI.Common.Styling
{
  internal static class NamespaceAnchor
  {
  }
}
