// Stands in for the IDE's UI model of a text that follows a property.
using JetBrains.DataFlow;
using JetBrains.UI.RichText;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeLiveLabel : BeControl
{
  private readonly IProperty<RichText> myText;

  public BeLiveLabel(IProperty<RichText> text) => myText = text;

  public string Text => myText.Value?.Text ?? "";
}
