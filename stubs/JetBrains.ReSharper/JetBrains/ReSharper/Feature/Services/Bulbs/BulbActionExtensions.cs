// Stands in for the IDE's placing of a bulb action in the menu's quick fixes.
using System.Collections.Generic;
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.UI.Icons;

namespace JetBrains.ReSharper.Feature.Services.Bulbs;

public static class BulbActionExtensions
{
  public static IntentionAction ToQuickFixIntention(this IBulbAction action, IAnchor anchor, IconId? icon = null) => new(action, anchor, icon);

  public static IEnumerable<IntentionAction> ToQuickFixIntentions(this IBulbAction action, IAnchor anchor, IconId? icon = null) =>
    new[] { action.ToQuickFixIntention(anchor, icon) };
}
