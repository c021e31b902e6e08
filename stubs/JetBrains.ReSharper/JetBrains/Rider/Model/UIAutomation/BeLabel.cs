// Stands in for the IDE's UI model of a text or link shown in a page.

namespace JetBrains.Rider.Model.UIAutomation;

public class BeLabel : BeControl
{
  public BeLabel(string text) => Text = new BeLabelText(text);

  public BeLabelText Text { get; }

  public void SetText(string text) => Text.Value = text;
}
