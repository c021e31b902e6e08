// Stands in for the profiler libraries' storage of temporary snapshots: the folder the settings name.
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

[ShellComponent]
public class RecentSnapshotsStorage : IRecentSnapshotsStorage
{
  public const string SnapshotExtension = ".dtp";
  private readonly IDotTraceSnapshotsSettingsProvider mySettings;
  private readonly ILazy<IRecentSnapshotsCollection> myCollection;

  public RecentSnapshotsStorage(IDotTraceSnapshotsSettingsProvider settings, ILazy<IRecentSnapshotsCollection> collection)
  {
    mySettings = settings;
    myCollection = collection;
  }

  public IListEvents<ILiveRecentSnapshot> Snapshots => myCollection.Value.Snapshots;

  public FileSystemPath Folder => mySettings.SnapshotsStoragePath.Value;

  public FileSystemPath[] GetSnapshotFiles() =>
    Directory.Exists(Folder.FullPath)
      ? Directory.GetFiles(Folder.FullPath, "*" + SnapshotExtension).OrderBy(f => f).Select(FileSystemPath.Parse).ToArray()
      : new FileSystemPath[0];

  // A snapshot file loads when it is there; one in the storage folder is temporary.
  public bool TryLoadLiveSnapshot(Lifetime lifetime, FileSystemPath indexFilePath, out ILiveRecentSnapshot snapshot)
  {
    snapshot = indexFilePath.ExistsFile ? new RecentSnapshot(indexFilePath, indexFilePath.Parent.FullPath == Folder.FullPath) : null;
    return snapshot != null;
  }
}
