// Stands in for the IDE's UI model of formatted text with an icon, shown by the frontend.

using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeRichText : BeControl
{
  public BeRichText(RichTextModel text, IconModel icon)
  {
    Text = text;
    Icon = new ViewableProperty<IconModel>(icon);
  }

  public RichTextModel Text { get; }

  public IViewableProperty<IconModel> Icon { get; }
}
