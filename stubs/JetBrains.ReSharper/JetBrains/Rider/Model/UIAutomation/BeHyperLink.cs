// Stands in for the IDE's UI model of a hyperlink.
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeHyperLink : BeControl
{
  public BeHyperLink(string text) => Text = text;

  public string Text { get; }

  public SimpleSignal Click { get; } = new();
}
