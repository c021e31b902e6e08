// Stands in for the IDE's UI model of where a control is placed.
namespace JetBrains.Rider.Model.UIAutomation;

public enum Place
{
  Default,
  ToolbarButton,
}
