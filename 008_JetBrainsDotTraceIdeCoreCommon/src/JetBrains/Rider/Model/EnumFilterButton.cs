using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The IDE's model of a filter button that shows its header and the value applied, and opens a popup of values.
  /// </summary>
  public class EnumFilterButton : FilterButton
  {
    public EnumFilterButton(string header, object projectId, bool hasPopup) : base(true)
    {
      Header = header;
      ProjectId = projectId;
      HasPopup = hasPopup;
    }

    public string Header { get; }

    public object ProjectId { get; }

    public bool HasPopup { get; }

    public IViewableProperty<AppliedValue> AppliedValue { get; } = new ViewableProperty<AppliedValue>(null);
  }
}
