// Stands in for the IDE's UI model of the margin kinds between grid cells.

namespace JetBrains.Rider.Model.UIAutomation;

public enum BeMarginType
{
  Small,
  Pixels,
  Margin,
  AlphaTop,
  Default,
  Horizontal,
}
