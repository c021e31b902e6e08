// Stands in for the IDE's UI model of what a control passes on while its value is invalid.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeInvalidValuePropagation
{
  ValueAndAppearance
}
