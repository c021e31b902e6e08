// Stands in for the IDE's UI model of two views side by side.
namespace JetBrains.Rider.Model.UIAutomation;

public class BeSplitter : BeControl
{
  public BeSplitter(BeControl first, BeControl second)
  {
    First = first;
    Second = second;
  }

  public BeControl First { get; }
  public BeControl Second { get; }
}
