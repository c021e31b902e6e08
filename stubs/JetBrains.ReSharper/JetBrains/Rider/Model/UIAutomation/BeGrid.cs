// Stands in for the IDE's UI model of a grid of controls.
using System.Collections.Generic;

namespace JetBrains.Rider.Model.UIAutomation;

/// <summary>
/// Keeps the grid's child controls in one list, copied from the constructor's children and appended
/// by each AddElement overload, which returns the grid for chaining.
/// </summary>
public class BeGrid : BeControl
{
  public BeGrid(GridOrientation orientation, IReadOnlyList<BeControl> children)
  {
    Orientation = orientation;
    myChildren = new List<BeControl>(children);
  }

  public GridOrientation Orientation { get; }

  private readonly List<BeControl> myChildren;

  public IReadOnlyList<BeControl> Children => myChildren;

  public BeGrid AddElement(BeControl control)
  {
    myChildren.Add(control);
    return this;
  }

  public BeGrid AddElement(BeControl control, BeSizingType sizingType, BeAlignment alignment)
  {
    myChildren.Add(control);
    return this;
  }

  /// <summary>The cell's sizing, alignment and margin are not modelled.</summary>
  public BeGrid AddElement(BeControl control, BeSizingType sizing, BeAlignment aligning, BeMarginType marginType = default)
  {
    myChildren.Add(control);
    return this;
  }

  public BeGrid AddElement(BeControl control, BeSizingType sizing)
  {
    myChildren.Add(control);
    return this;
  }

  public BeGrid AddElements(params BeControl[] controls)
  {
    myChildren.AddRange(controls);
    return this;
  }

  public BeGrid AddElements(params (BeControl Control, BeSizingType Sizing)[] controls)
  {
    foreach (var (control, _) in controls) myChildren.Add(control);
    return this;
  }
}
