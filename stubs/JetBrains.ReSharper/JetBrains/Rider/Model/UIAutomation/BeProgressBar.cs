// Stands in for the IDE's protocol model of a progress bar: the part done, from 0 to 1.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeProgressBar : BeControl
{
  public IViewableProperty<double> Value { get; } = new ViewableProperty<double>(0);
}
