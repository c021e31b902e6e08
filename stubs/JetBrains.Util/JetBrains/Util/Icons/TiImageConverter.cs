// Stands in for the platform's converter of drawn themed icons into SVG text.
namespace JetBrains.Util.Icons;

public static class TiImageConverter
{
  public static string ToTiSvg(TiImage image) => image.Svg;
}
