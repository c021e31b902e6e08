// Stands in for the UI framework's themed icon image: an Avalonia image.
using Avalonia.Controls;

namespace JetBrains.UI.Avalonia.Icons.ThemedIconManager
{
  public class TiImage : Image
  {
  }
}
