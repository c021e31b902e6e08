// Stands in for the profiler libraries' list of recent snapshots: the storage folder's snapshots, and those opened from elsewhere.
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Components;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public class RecentSnapshotsCollection : IRecentSnapshotsCollection
{
  private readonly ILazy<RecentSnapshotsStorage> myStorage;

  public RecentSnapshotsCollection(Lifetime lifetime, IThreading threading, ILazy<RecentSnapshotsStorage> snapshotsStorage,
    ISnapshotUtils snapshotUtils, IIsApplicationActiveState applicationActiveState)
  {
    myStorage = snapshotsStorage;
    Snapshots = new ListEvents<ILiveRecentSnapshot>(lifetime, "RecentSnapshots");
    TempSnapshots = new ListEvents<ILiveRecentSnapshot>(lifetime, "TempSnapshots");
    Snapshots.FlowInto(lifetime, TempSnapshots, s => s, s => s.IsTemporary.Value);
    foreach (var file in snapshotsStorage.Value.GetSnapshotFiles())
      AddSnapshot(file);
  }

  public IListEvents<ILiveRecentSnapshot> Snapshots { get; }

  public IListEvents<ILiveRecentSnapshot> TempSnapshots { get; }

  // The storage folder's snapshots are read when the collection is made.
  public void ForceInitializeAsync()
  {
  }

  // A snapshot inside the storage folder is temporary: the cleanup may delete it.
  public ILiveRecentSnapshot AddSnapshot(FileSystemPath snapshotPath)
  {
    var existing = Snapshots.FirstOrDefault(s => s.SnapshotPath.FullPath == snapshotPath.FullPath);
    if (existing != null) return existing;
    var isTemporary = snapshotPath.Parent.FullPath == myStorage.Value.Folder.FullPath;
    var snapshot = new RecentSnapshot(snapshotPath, isTemporary);
    Snapshots.Add(snapshot);
    return snapshot;
  }

  public bool TryRemoveSnapshot(IRecentSnapshot snapshot, bool removeFromDisk, bool askUser)
  {
    var live = Snapshots.FirstOrDefault(s => s.Id == snapshot.Id);
    if (live == null) return false;
    if (removeFromDisk) (live as RecentSnapshot)?.Delete();
    return Snapshots.Remove(live);
  }
}
