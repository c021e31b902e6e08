// Stands in for the profiler libraries' opener of a snapshot of the list in a viewer.
using JetBrains.Common.SnapshotManagement;

namespace JetBrains.DotTrace.Features.RecentSnapshots;

public interface IRecentSnapshotsUtils
{
  void Open(IRecentSnapshot snapshot, string? reason);
}
