// Stands in for the IDE's UI model of a text that follows a property.
using JetBrains.DataFlow;
using JetBrains.UI.RichText;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeLiveLabel : BeControl
{
  private readonly System.Func<string> myText;

  public BeLiveLabel(IProperty<RichText> text) => myText = () => text.Value?.Text ?? "";

  public BeLiveLabel(IProperty<string> text) => myText = () => text.Value ?? "";

  public string Text => myText();
}
