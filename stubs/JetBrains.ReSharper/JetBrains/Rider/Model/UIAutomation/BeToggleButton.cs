// Stands in for the IDE's UI model of a toggle button: its label, tooltip and checked state.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeToggleButton : BeControl
{
  public BeToggleButton(BeControl label, string tooltip)
  {
    Label = label;
    Tooltip.Value = tooltip;
  }

  public BeControl Label { get; }
  public IViewableProperty<bool> IsChecked { get; } = new ViewableProperty<bool>(false);
}
