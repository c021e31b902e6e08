// Stands in for the platform's conversions between color types.
using System.Drawing;
using JetBrains.Util.Media;

namespace JetBrains.Util.NetFX.Media.Colors;

public static class ColorEx
{
  // Here the colors already are GDI colors.
  public static Color ToGDIColor(this Color color) => color;

  public static JetRgbaColor ToJetRgbaColor(this Color color) => new(color.R, color.G, color.B, color.A);
}
