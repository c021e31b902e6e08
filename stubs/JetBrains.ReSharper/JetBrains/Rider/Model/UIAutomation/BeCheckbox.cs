// Stands in for the IDE's UI model of a check box bound to a property.
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeCheckbox : BeControl
{
  public BeCheckbox(IProperty<bool> property, string text)
  {
    Property = property;
    Text = text;
  }

  public IProperty<bool> Property { get; }
  public string Text { get; }
}
