// Stands in for the profiler libraries' filter that is on or off.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class ToggleFilterInfo
{
  private readonly IDataController<bool> mySelected = DataProviders.Create(false);

  public ToggleFilterInfo(FilterNameModel nameModel, IDataProvider<bool> isEnabled)
  {
    NameModel = nameModel;
    IsEnabled = isEnabled;
  }

  public FilterNameModel NameModel { get; }

  public IDataProvider<bool> IsSelected => mySelected;

  public IDataProvider<bool> IsEnabled { get; }

  public void Select(bool on) => mySelected.Value = on;
}
