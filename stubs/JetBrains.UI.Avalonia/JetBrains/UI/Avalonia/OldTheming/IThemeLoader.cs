// Stands in for the UI framework's theme loader: the selected theme and the loading of a theme.
using JetBrains.Collections.Viewable;

namespace JetBrains.UI.Avalonia.OldTheming
{
  public interface IThemeLoader
  {
    IViewableProperty<SupportedThemes> ThemeSelected { get; }

    void LoadTheme(SupportedThemes theme);
  }
}
