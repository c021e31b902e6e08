// Stands in for the IDE's UI model of a button that runs an action of an action group.
namespace JetBrains.Rider.Model.UIAutomation;

public class BeActionButton : BeControl
{
  public BeActionButton(string actionGroupId, string actionId)
  {
    ActionGroupId = actionGroupId;
    ActionId = actionId;
  }

  public string ActionGroupId { get; }
  public string ActionId { get; }
}
