// Stands in for the UI framework's theme list.
namespace JetBrains.UI.Avalonia.OldTheming
{
  public enum SupportedThemes
  {
    Unit,
    Dark,
    Light,
    Classic,
    HighContrast,
    HighContrastWhite
  }
}
