// Stands in for the host platform's standard places in a bulb menu.

namespace JetBrains.Application.UI.Controls.BulbMenu.Anchors;

public static class BulbMenuAnchors
{
  public static readonly IAnchor FirstClassContextItems = new Anchor();

  public static readonly InvisibleAnchor SecondClassContextItems = new(null, new AnchorPosition(2));

  private sealed class Anchor : IAnchor
  {
  }
}
