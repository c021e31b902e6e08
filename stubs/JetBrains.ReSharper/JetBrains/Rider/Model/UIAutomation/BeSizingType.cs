// Stands in for the IDE's UI model of how a grid cell is sized.

namespace JetBrains.Rider.Model.UIAutomation;

public enum BeSizingType
{
  FIT,
  STAR,
  Auto,
  Star,
  Fill,
  Main,
  Measure,
  Minimum,
  Content
}
