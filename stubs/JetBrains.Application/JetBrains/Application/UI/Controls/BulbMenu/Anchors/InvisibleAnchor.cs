// Stands in for the host platform's bulb menu place that shows no item of its own: items at it sort by its position under its parent.

namespace JetBrains.Application.UI.Controls.BulbMenu.Anchors;

public sealed class InvisibleAnchor : IAnchor
{
  public InvisibleAnchor(IAnchor? parent, AnchorPosition position, bool separate = false)
  {
    Parent = parent;
    Position = position;
    Separate = separate;
  }

  public IAnchor? Parent { get; }

  public AnchorPosition Position { get; }

  /// <summary>Whether a separator stands before its items.</summary>
  public bool Separate { get; }

  public InvisibleAnchor CreateNext(bool separate = false) => new(Parent, Position.CreateNext(), separate);
}
