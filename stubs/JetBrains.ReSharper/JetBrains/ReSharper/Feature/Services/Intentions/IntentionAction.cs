// Stands in for the IDE's bulb menu item: an action at a place of the menu, with its icon.
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.ReSharper.Feature.Services.Bulbs;
using JetBrains.UI.Icons;

namespace JetBrains.ReSharper.Feature.Services.Intentions;

public class IntentionAction
{
  public IntentionAction(IBulbAction bulbAction, IAnchor anchor, IconId? icon)
  {
    BulbAction = bulbAction;
    Anchor = anchor;
    Icon = icon;
  }

  public IntentionAction(IBulbAction bulbAction, IconId? icon, IAnchor anchor) : this(bulbAction, anchor, icon)
  {
  }

  public IBulbAction BulbAction { get; }

  public IAnchor Anchor { get; }

  public IconId? Icon { get; }
}
