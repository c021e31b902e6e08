// Stands in for the IDE's UI model of the space around a control.
namespace JetBrains.Rider.Model.UIAutomation;

public record BeMargin(BeUnit Left, BeUnit Top, BeUnit Right, BeUnit Bottom)
{
  public BeMargin(BeMarginItem left, BeMarginItem top, BeMarginItem right, BeMarginItem bottom)
    : this(new BeUnit(left.Size), new BeUnit(top.Size), new BeUnit(right.Size), new BeUnit(bottom.Size))
  {
  }
}
