using JetBrains.Collections.Viewable;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The IDE's model of a button on a snapshot's filters panel: its icon and text, and the frontend's clicks.
  /// </summary>
  public class FilterButton : BeControl
  {
    public FilterButton(bool isEnabledByDefault)
    {
      Enabled.Value = isEnabledByDefault;
    }

    public IViewableProperty<IconModel> Icon { get; } = new ViewableProperty<IconModel>(null);

    public IViewableProperty<string> Text { get; } = new ViewableProperty<string>("");

    public Signal<FilterButtonClick> OnClick { get; } = new Signal<FilterButtonClick>();
  }
}
