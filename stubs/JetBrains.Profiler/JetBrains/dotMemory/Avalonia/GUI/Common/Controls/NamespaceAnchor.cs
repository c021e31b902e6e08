// Stands in for the memory profiler GUI's common controls namespace, which its applications import.
namespace JetBrains.dotMemory.Avalonia.GUI.Common.Controls
{
  internal static class NamespaceAnchor
  {
  }
}
