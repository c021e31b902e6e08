// Stands in for the UI framework's theme loader: loading a theme sets the application's light or dark variant.
using Avalonia.Styling;
using JetBrains.Collections.Viewable;

namespace JetBrains.UI.Avalonia.OldTheming
{
  public class ThemeLoader : IThemeLoader
  {
    public IViewableProperty<SupportedThemes> ThemeSelected { get; } = new ViewableProperty<SupportedThemes>();

    public void LoadTheme(SupportedThemes theme)
    {
      if (global::Avalonia.Application.Current is { } application)
        application.RequestedThemeVariant = theme is SupportedThemes.Dark or SupportedThemes.HighContrast ? ThemeVariant.Dark : ThemeVariant.Light;
    }
  }
}
