// Stands in for the IDE's UI model of a notice shown above a view, with its buttons and links.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeNotificationPanel : BeControl
{
  public BeNotificationPanel(string text, List<BeButton> buttons, List<BeHyperLink> links, BeControl content)
  {
    Text = text;
    Buttons = buttons;
    Links = links;
    Content = content;
  }

  public string Text { get; }
  public List<BeButton> Buttons { get; }
  public List<BeHyperLink> Links { get; }
  public BeControl Content { get; }

  public IViewableProperty<bool> IsPanelVisible { get; } = new ViewableProperty<bool>(false);
}
