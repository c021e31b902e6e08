// Stands in for the profiler libraries' snapshot opener of the performance profiler: opens the snapshot files that exist.
using JetBrains.Common.SnapshotManagement;

namespace JetBrains.DotTrace.Features.RecentSnapshots;

public abstract class DotTraceRecentSnapshotsUtilsBase : IRecentSnapshotsUtils
{
  public bool IsSupported(IRecentSnapshot snapshot) => snapshot.SnapshotPath.ExistsFile;

  public abstract void Open(IRecentSnapshot snapshot, string? reason);
}
