// Stands in for the IDE's protocol model of a tree grid control, with the progress it shows while its data loads.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeTreeGrid : BeControl
{
  public ViewableProperty<BeProgress?> Progress { get; } = new();
}
