// Stands in for the IDE's UI model of the side a toolbar is docked to.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeDock
{
  Left,
  Right,
  Top,
  Bottom,
  Fill,
}
