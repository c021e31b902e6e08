// Stands in for the IDE's protocol model of how a list scrolls when rows are added.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeScrollSettings
{
  None,
  ScrollToEnd
}
