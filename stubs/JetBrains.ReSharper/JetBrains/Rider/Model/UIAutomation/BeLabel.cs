// Stands in for the IDE's UI model of a text or link shown in a page.

namespace JetBrains.Rider.Model.UIAutomation;

public class BeLabel : BeControl
{
  public BeLabel(string text) => Text = text;

  public string Text { get; }
}
