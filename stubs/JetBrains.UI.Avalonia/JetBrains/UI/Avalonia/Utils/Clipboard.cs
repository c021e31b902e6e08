// Stands in for the UI framework's clipboard of a UI process: the platform clipboard's text kept as the host platform's stand-in keeps it.
namespace JetBrains.UI.Avalonia.Utils
{
  public class Clipboard : JetBrains.Application.UI.Components.Clipboard
  {
  }
}
