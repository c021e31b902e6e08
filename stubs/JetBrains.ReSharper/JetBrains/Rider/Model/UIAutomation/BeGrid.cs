// Stands in for the IDE's UI model of a grid of controls.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeGrid : BeControl
{
  public BeGrid(GridOrientation orientation, IReadOnlyList<BeControl> children)
  {
    Orientation = orientation;
    Children = children;
  }

  public GridOrientation Orientation { get; }

  public IReadOnlyList<BeControl> Children { get; }
}
