using JetBrains.Collections.Viewable;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The IDE's model of an opened snapshot's view: its top methods, call tree, filters panel and flame graph, and which
  /// of the switchable parts are shown.
  /// </summary>
  public class BeSnapshot : BeControl
  {
    public BeSnapshot(BeControl topMethods, BeControl callTree, BeControl filtersPanel, BeControl icicle)
    {
      TopMethods = topMethods;
      CallTree = callTree;
      FiltersPanel = filtersPanel;
      Icicle = icicle;
    }

    public BeControl TopMethods { get; }

    public BeControl CallTree { get; }

    public BeControl FiltersPanel { get; }

    public BeControl Icicle { get; }

    public IViewableProperty<bool> ShowFlameGraph { get; } = new ViewableProperty<bool>(false);

    public IViewableProperty<bool> ShowTopMethods { get; } = new ViewableProperty<bool>(false);
  }
}
