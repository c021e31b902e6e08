// Stands in for the profiler engine's model of the call-tree panel: whether grouping by thread can be offered and whether the tree is at its root.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.CallTree;

public class CallTreePanelModel
{
  public IDataProvider<bool> IsGroupByThreadAvailable { get; } = DataProviders.Create(false);
  public IDataProvider<bool> IsRootNode { get; } = DataProviders.Create(true);
}
