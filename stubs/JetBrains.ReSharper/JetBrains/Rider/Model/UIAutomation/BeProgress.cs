// Stands in for the IDE's protocol model of a progress indicator control: whether work is going on.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeProgress : BeControl
{
  public ViewableProperty<bool> InProgress { get; } = new();
}
