// Stands in for the profiler libraries' count of a snapshot's filters that are applied, and the action that clears them all.
using System;
using System.Linq;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.Features.Filtration.InstantiatedFilters;

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;

[SnapshotComponent]
public class ClearFiltersModelBuilder
{
  public ClearFiltersModelBuilder(IDataContainer<InstantiatedFilters> filters)
  {
    var f = filters.Data;
    var applied = f.ToggleFilters.Select(t => t.IsSelected)
      .Concat(f.EnumFilters.Select(e => e.Model.SelectedKeys.Provider.Transform(keys => keys.Count > 0)))
      .Append(f.CallTree.IsApplied).ToArray();
    NumberOfAppliedFilters = applied.Combine(values => values.Count(v => v));
    ClearAllActionProvider = DataProviders.CreateConst<Action>(() =>
    {
      foreach (var toggle in f.ToggleFilters) toggle.Select(false);
      foreach (var (_, model) in f.EnumFilters) model.SelectedKeys.Clear();
      f.CallTree.Clear();
    });
  }

  public IDataProvider<int> NumberOfAppliedFilters { get; }

  public IDataProvider<Action> ClearAllActionProvider { get; }
}
