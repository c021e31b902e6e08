// Stands in for the profiler libraries' filters of an opened snapshot.
using System.Collections.Generic;
using JetBrains.DotTrace.DataStructures.CallTree;

namespace JetBrains.DotTrace.Features.Filtration.InstantiatedFilters;

public sealed class InstantiatedFilters
{
  public InstantiatedFilters(IReadOnlyList<ToggleFilterInfo> toggleFilters, IReadOnlyList<(ExpanderKey Key, EnumFilterPanelModel<string, TimePayload> Model)> enumFilters)
  {
    ToggleFilters = toggleFilters;
    EnumFilters = enumFilters;
  }

  public IReadOnlyList<ToggleFilterInfo> ToggleFilters { get; }

  public IReadOnlyList<(ExpanderKey Key, EnumFilterPanelModel<string, TimePayload> Model)> EnumFilters { get; }

  public ButtonWithIconModel CallTree { get; } = new();
}
