// Stands in for the IDE's UI model of which borders a grid draws.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeShowBorders
{
  Outside,
  None,
  Rows,
  Bottom,
}
