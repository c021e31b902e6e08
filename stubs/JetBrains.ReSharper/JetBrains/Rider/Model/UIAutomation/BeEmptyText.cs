// Stands in for the IDE's UI model of the text a list shows while it is empty, with its clickable parts.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeEmptyText
{
  public BeEmptyText(RichTextModel text, RichTextModel? secondLine = null, IconModel? icon = null, List<BeUserAction>? actions = null)
  {
    Text = text;
    SecondLine = secondLine;
    Actions = actions ?? new List<BeUserAction>();
  }

  public RichTextModel Text { get; }
  public RichTextModel? SecondLine { get; }
  public List<BeUserAction> Actions { get; }
}
