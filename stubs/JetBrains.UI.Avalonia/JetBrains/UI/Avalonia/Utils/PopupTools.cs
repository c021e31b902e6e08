// Stands in for the UI framework's popup helpers, whose class set-up applications run early.
namespace JetBrains.UI.Avalonia.Utils
{
  public static class PopupTools
  {
  }
}
