// Stands in for a namespace of the Avalonia UI framework that the memory profiler's UI process imports.
namespace JetBrains.UI.Avalonia.UIAutomation
{
  internal static class NamespaceAnchor
  {
  }
}
