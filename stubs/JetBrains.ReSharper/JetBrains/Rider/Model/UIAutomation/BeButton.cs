// Stands in for the IDE's UI model of a button.
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeButton : BeControl
{
  public BeButton(string text) => Text = text;

  public string Text { get; }

  public SimpleSignal Click { get; } = new();
}
