// Stands in for the IDE's UI model of how many rows of a tree grid can be selected.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeTreeSelection
{
  None,
  Single,
  Multiple,
}
