// Stands in for the host platform's icon that is a plain colour swatch.
using JetBrains.UI.Icons;
using JetBrains.Util.Media;

namespace JetBrains.Application.UI.Icons.ColorIcons;

public sealed class ColorIconId : IconId
{
  public ColorIconId(JetRgbaColor color) : base($"#{color.R:X2}{color.G:X2}{color.B:X2}{color.A:X2}") => Color = color;

  public JetRgbaColor Color { get; }
}
