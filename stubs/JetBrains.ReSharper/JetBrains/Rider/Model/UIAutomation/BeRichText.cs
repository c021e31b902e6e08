// Stands in for the IDE's UI model of formatted text with an icon, shown by the frontend.

namespace JetBrains.Rider.Model.UIAutomation;

public class BeRichText : BeControl
{
  public BeRichText(RichTextModel text, IconModel icon)
  {
    Text = text;
    Icon = icon;
  }

  public RichTextModel Text { get; }

  public IconModel Icon { get; }
}
