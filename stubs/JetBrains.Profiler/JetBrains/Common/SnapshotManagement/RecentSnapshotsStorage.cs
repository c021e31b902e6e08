// Stands in for the profiler libraries' storage of temporary snapshots: the folder the settings name.
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

[ShellComponent]
public class RecentSnapshotsStorage
{
  public const string SnapshotExtension = ".dtp";
  private readonly IDotTraceSnapshotsSettingsProvider mySettings;

  public RecentSnapshotsStorage(IDotTraceSnapshotsSettingsProvider settings) => mySettings = settings;

  public FileSystemPath Folder => mySettings.SnapshotsStoragePath.Value;

  public FileSystemPath[] GetSnapshotFiles() =>
    Directory.Exists(Folder.FullPath)
      ? Directory.GetFiles(Folder.FullPath, "*" + SnapshotExtension).OrderBy(f => f).Select(FileSystemPath.Parse).ToArray()
      : new FileSystemPath[0];
}
