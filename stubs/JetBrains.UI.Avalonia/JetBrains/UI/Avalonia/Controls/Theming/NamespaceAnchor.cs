// Stands in for the UI framework's control theming namespace, which applications import.
namespace JetBrains.UI.Avalonia.Controls.Theming
{
  internal static class NamespaceAnchor
  {
  }
}
