// Stands in for the profiler libraries' storage that loads snapshot files as live recent snapshots.
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public interface IRecentSnapshotsStorage
{
  bool TryLoadLiveSnapshot(Lifetime lifetime, FileSystemPath indexFilePath, out ILiveRecentSnapshot snapshot);
}
