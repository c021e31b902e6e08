// Stands in for the IDE's UI model of how far a tree's child rows are indented.
namespace JetBrains.Rider.Model.UIAutomation;

public enum ChildOffsetSize
{
  None,
  Small,
  Normal,
  Offset,
}
