// Stands in for the profiler libraries' value of a filter group of which one is chosen.
using System;
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class FilterItem
{
  private readonly Action mySelect;

  public FilterItem(FilterNameModel nameModel, IDataProvider<bool> isSelected, Action select)
  {
    NameModel = nameModel;
    IsSelected = isSelected;
    mySelect = select;
  }

  public FilterNameModel NameModel { get; }

  public IDataProvider<bool> IsSelected { get; }

  public void Select() => mySelect();
}
