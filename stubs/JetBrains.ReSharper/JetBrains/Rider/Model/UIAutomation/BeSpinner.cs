// Stands in for the IDE's UI model of a number spinner bound to a property.
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeSpinner : BeControl
{
  public BeSpinner(IProperty<int> value, int min, int max, int step)
  {
    Value = value;
    Min = min;
    Max = max;
  }

  public IProperty<int> Value { get; }
  public int Min { get; }
  public int Max { get; }
}
