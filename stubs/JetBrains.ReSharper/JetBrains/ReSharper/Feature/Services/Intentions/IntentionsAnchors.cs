// Stands in for the IDE's standard places in the bulb menu.
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;

namespace JetBrains.ReSharper.Feature.Services.Intentions;

public static class IntentionsAnchors
{
  public static readonly InvisibleAnchor QuickFixesAnchor = new(null, new AnchorPosition(0));
}
