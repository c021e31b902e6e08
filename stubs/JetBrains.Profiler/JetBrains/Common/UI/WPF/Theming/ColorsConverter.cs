// Stands in for the profiler libraries' colors of a share: from green for a small share to red for a large one.
using System;
using System.Drawing;
using JetBrains.Common.Util.Units;

namespace JetBrains.Common.UI.WPF.Theming;

public static class ColorsConverter
{
  public static DualColor ToDualColor(Percents percents)
  {
    var share = Math.Clamp(percents.Value / 100, 0, 1);
    var color = Color.FromArgb((int) (200 * share), (int) (160 * (1 - share)), 0);
    return new DualColor(color, color);
  }
}
