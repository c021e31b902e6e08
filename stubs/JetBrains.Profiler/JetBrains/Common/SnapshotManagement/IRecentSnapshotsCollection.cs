// Stands in for the profiler libraries' list of recent snapshots.
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public interface IRecentSnapshotsCollection
{
  IListEvents<ILiveRecentSnapshot> Snapshots { get; }
  // The snapshots in the storage folder, which the cleanup may delete.
  IListEvents<ILiveRecentSnapshot> TempSnapshots { get; }
  // Reads the storage folder's snapshots if that has not happened yet.
  void ForceInitializeAsync();
  ILiveRecentSnapshot AddSnapshot(FileSystemPath snapshotPath);
  bool TryRemoveSnapshot(IRecentSnapshot snapshot, bool removeFromDisk, bool askUser);
}
