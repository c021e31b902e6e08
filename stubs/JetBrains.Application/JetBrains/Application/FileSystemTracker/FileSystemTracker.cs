// Stands in for the host platform's tracker of changes to files on disk, over FileSystemWatcher.
using System;
using System.IO;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Application.FileSystemTracker;

[ShellComponent]
public class FileSystemTracker : IFileSystemTracker
{
  public void AdviseFileChanges(Lifetime lifetime, VirtualFileSystemPath path, Action<FileSystemChangeDelta> handler)
  {
    var folder = Path.GetDirectoryName(path.FullPath);
    if (folder == null || !Directory.Exists(folder)) return;
    var watcher = new FileSystemWatcher(folder, Path.GetFileName(path.FullPath));
    void Raise(FileSystemChangeType type, string oldPath, string newPath) =>
      handler(new FileSystemChangeDelta(type, VirtualFileSystemPath.Parse(oldPath, InteractionContext.Local), VirtualFileSystemPath.Parse(newPath, InteractionContext.Local)));
    watcher.Changed += (_, e) => Raise(FileSystemChangeType.CHANGED, e.FullPath, e.FullPath);
    watcher.Created += (_, e) => Raise(FileSystemChangeType.ADDED, e.FullPath, e.FullPath);
    watcher.Deleted += (_, e) => Raise(FileSystemChangeType.DELETED, e.FullPath, e.FullPath);
    watcher.Renamed += (_, e) => Raise(FileSystemChangeType.RENAMED, e.OldFullPath, e.FullPath);
    watcher.EnableRaisingEvents = true;
    lifetime.OnTermination(watcher.Dispose);
  }
}
