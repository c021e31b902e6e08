// Stands in for the profiler libraries' usage statistics of opened snapshots.
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement.Statistics;

public interface ISnapshotStatistics
{
  void RegisterOpenSnapshotReason(FileSystemPath path, SnapshotOpenReason reason);
}
