// Stands in for the platform's drawn themed icon: its SVG source and its size in logical pixels.
using JetBrains.Util.Media;

namespace JetBrains.Util.Icons;

public sealed class TiImage(string svg, double width, double height)
{
  public string Svg { get; } = svg;

  public JetSize GetLogicalSize() => new(width, height);
}
