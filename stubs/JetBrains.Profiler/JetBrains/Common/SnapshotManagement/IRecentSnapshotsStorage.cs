// Stands in for the profiler libraries' storage that loads snapshot files as live recent snapshots.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public interface IRecentSnapshotsStorage
{
  IListEvents<ILiveRecentSnapshot> Snapshots { get; }
  bool TryLoadLiveSnapshot(Lifetime lifetime, FileSystemPath indexFilePath, out ILiveRecentSnapshot snapshot);
}
