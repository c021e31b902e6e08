// Stands in for the IDE's UI model of a tree grid's child indent.
namespace JetBrains.Rider.Model.UIAutomation;

public enum ChildOffsetSize
{
  None
}
