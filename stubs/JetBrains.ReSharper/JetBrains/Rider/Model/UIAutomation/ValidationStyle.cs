// Stands in for the IDE's UI model of how a control shows that its value is invalid.
namespace JetBrains.Rider.Model.UIAutomation;

public enum ValidationStyle
{
  UnderliningAndMessage
}
