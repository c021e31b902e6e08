// Stands in for the IDE's protocol model of a label's text: a property the backend may change, read as the string it holds.
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public sealed class BeLabelText : Property<string>
{
  public BeLabelText(string text) : base("Text", text)
  {
  }

  public static implicit operator string(BeLabelText text) => text?.Value;

  public override string ToString() => Value;
}
