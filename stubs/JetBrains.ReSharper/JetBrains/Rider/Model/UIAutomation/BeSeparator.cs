// Stands in for the IDE's UI model of a separator in a toolbar.
namespace JetBrains.Rider.Model.UIAutomation;

public class BeSeparator : BeControl
{
  public BeSeparator(GridOrientation orientation = GridOrientation.Horizontal) => Orientation = orientation;

  public GridOrientation Orientation { get; }
}
