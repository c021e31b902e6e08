// Stands in for the UI framework's icon lookup: the SVG text kept as a resource of the element under the icon's name.
using Avalonia.Controls;
using Avalonia.Styling;

namespace JetBrains.UI.Avalonia.Icons
{
  public static class SvgDataEx
  {
    public static string GetRawSvgData(this Control control, string iconName, ThemeVariant theme) =>
      control.TryFindResource(iconName, theme, out var value) ? value as string : null;
  }
}
