// Stands in for the profiler libraries' colors of the timeline's theme.
using System.Drawing;
using JetBrains.Common.UI.WPF.Theming;

namespace JetBrains.Common.Timeline.Framework.Interface.Theming;

public static class TimelineThemeColor
{
  public static readonly DualColor PayloadForeground = new(Color.Gray, Color.DarkGray);
}
