// Stands in for the IDE's UI model of a strip above a view that shows progress while it loads.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeProgressStripe : BeControl
{
  public BeProgressStripe(BeControl content) => Content = content;

  public BeControl Content { get; }

  public IViewableProperty<bool> IsLoading { get; } = new ViewableProperty<bool>(false);
}
