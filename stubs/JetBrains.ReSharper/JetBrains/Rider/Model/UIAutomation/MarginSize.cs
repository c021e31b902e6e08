// Stands in for the IDE's UI model of the named sizes of a margin side.
namespace JetBrains.Rider.Model.UIAutomation;

public enum MarginSize
{
  Zero,
  Small,
}
