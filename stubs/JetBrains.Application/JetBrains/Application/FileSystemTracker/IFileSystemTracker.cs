// Stands in for the host platform's tracker of changes to files on disk.
using System;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Application.FileSystemTracker;

public interface IFileSystemTracker
{
  void AdviseFileChanges(Lifetime lifetime, VirtualFileSystemPath path, Action<FileSystemChangeDelta> handler);
}
