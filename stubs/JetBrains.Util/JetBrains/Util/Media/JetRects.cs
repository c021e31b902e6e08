// Stands in for the platform's rectangle and size helpers.
using System;

namespace JetBrains.Util.Media;

public static class JetRects
{
  /// <summary>The larger of the two sizes in each dimension.</summary>
  public static JetSize Max(JetSize a, JetSize b) => new(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height));
}
