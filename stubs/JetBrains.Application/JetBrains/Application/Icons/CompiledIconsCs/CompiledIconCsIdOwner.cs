// Stands in for the host platform's store of compiled icons: it has no drawings, so each icon is an empty 16 by 16 SVG named after the icon and the theme.
using JetBrains.UI.Icons;
using JetBrains.Util.Icons;

namespace JetBrains.Application.Icons.CompiledIconsCs;

[ShellComponent]
public class CompiledIconCsIdOwner : IIconIdOwner2
{
  public TiImage TryGetImage2(IconId icon, IconTheme theme, object? options) =>
    new($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\"><title>{icon.Name} ({theme})</title></svg>", 16, 16);
}
