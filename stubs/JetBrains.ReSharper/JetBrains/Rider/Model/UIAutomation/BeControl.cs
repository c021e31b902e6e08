// Stands in for the IDE's UI model of a control shown by the frontend.
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeControl
{
  public IProperty<bool> Enabled { get; } = new Property<bool>("Enabled", true);

  public IViewableProperty<ControlVisibility> Visible { get; } = new ViewableProperty<ControlVisibility>(ControlVisibility.Visible);

  public IViewableProperty<string> Tooltip { get; } = new ViewableProperty<string>(string.Empty);

  public IViewableProperty<string> ControlId { get; } = new ViewableProperty<string>(string.Empty);
}
