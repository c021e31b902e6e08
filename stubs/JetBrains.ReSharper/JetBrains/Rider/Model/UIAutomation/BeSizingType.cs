// Stands in for the IDE's UI model of how a grid cell is sized.

namespace JetBrains.Rider.Model.UIAutomation;

public enum BeSizingType
{
  FIT,
  STAR,
  Auto,
  Fit,
  Fill,
  Star,
  Main,
  Measure,
  Minimum,
  Content,
  Share,
  FixedSize,
  Relative,
  Fixed,
  Stretch
}
