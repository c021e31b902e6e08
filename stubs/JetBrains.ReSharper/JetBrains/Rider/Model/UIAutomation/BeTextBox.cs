// Stands in for the IDE's UI model of a text box.

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTextBox : BeControl
{
  public BeTextBox(JetBrains.DataFlow.IProperty<string> text) => Text = text;

  public JetBrains.DataFlow.IProperty<string> Text { get; }
}
