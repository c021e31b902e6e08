// Stands in for the profiler libraries' base of the snapshot-list actions: the data they act on.
using System.Collections.Generic;
using JetBrains.Application.DataContext;

namespace JetBrains.Common.SnapshotManagement.Actions;

public abstract class RecentSnapshotActionBase
{
  public static readonly DataConstant<IReadOnlyList<IRecentSnapshot>> RecentSnapshots = new("RecentSnapshots");
}
