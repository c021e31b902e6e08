// Stands in for a namespace of the Avalonia UI framework that the memory profiler's UI process imports.
namespace JetBrains.UI.Avalonia.Host
{
  internal static class NamespaceAnchor
  {
  }
}
