// Stands in for the profiler libraries' snapshot file helpers.
using System.IO;
using JetBrains.Application.Progress;
using JetBrains.Util;

namespace JetBrains.Profiler.Snapshot.Storage;

public static class SnapshotUtil
{
  // The bytes the snapshot takes on disk.
  public static long GetLength(IProgressIndicator progress, FileSystemPath indexFilePath) =>
    File.Exists(indexFilePath.FullPath) ? new FileInfo(indexFilePath.FullPath).Length : 0;
}
