// Stands in for the UI framework's theme loader of a process without the IDE's theme service: the same loading of a theme's variant.
namespace JetBrains.UI.Avalonia.OldTheming
{
  public class SimpleThemeLoader : ThemeLoader
  {
  }
}
