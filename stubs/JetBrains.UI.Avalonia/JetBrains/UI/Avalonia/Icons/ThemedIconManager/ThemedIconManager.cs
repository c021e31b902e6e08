// Stands in for the UI framework's themed icon manager and its application component.
namespace JetBrains.UI.Avalonia.Icons.ThemedIconManager
{
  public class ThemedIconManager
  {
    public sealed class AvaloniaThemedIconManagerComponent
    {
    }
  }
}
