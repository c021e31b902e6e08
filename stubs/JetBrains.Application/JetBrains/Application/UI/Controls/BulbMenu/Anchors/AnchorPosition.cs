// Stands in for the host platform's order of items in a bulb menu: a position sorts after the one it was made next to.

namespace JetBrains.Application.UI.Controls.BulbMenu.Anchors;

public sealed class AnchorPosition
{
  public AnchorPosition(double order) => Order = order;

  public double Order { get; }

  public AnchorPosition CreateNext() => new(Order + 1);
}
