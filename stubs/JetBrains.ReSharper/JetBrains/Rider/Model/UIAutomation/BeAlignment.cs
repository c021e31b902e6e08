// Stands in for the IDE's UI model of a cell's alignment.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeAlignment
{
  Left,
  Start,
  Stretch
}
