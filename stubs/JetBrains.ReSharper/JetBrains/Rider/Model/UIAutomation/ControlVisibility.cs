// Stands in for the IDE's UI model of whether a control shows.
namespace JetBrains.Rider.Model.UIAutomation;

public enum ControlVisibility
{
  Visible,
  Hidden,
  Collapsed,
}
