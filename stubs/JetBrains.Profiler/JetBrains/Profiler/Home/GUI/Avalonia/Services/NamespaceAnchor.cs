// Stands in for a namespace of the memory profiler's libraries that the UI process imports.
namespace JetBrains.Profiler.Home.GUI.Avalonia.Services
{
  internal static class NamespaceAnchor
  {
  }
}
