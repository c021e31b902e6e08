// Stands in for the IDE's UI model of a grid's direction.

namespace JetBrains.Rider.Model.UIAutomation;

public enum GridOrientation
{
  Horizontal,
  Vertical
}
