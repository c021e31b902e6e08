// Stands in for the profiler libraries' usage statistics of opened snapshots: nothing is collected or sent here.
using JetBrains.Application;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement.Statistics;

[ShellComponent]
public class SnapshotStatistics : ISnapshotStatistics
{
  public void RegisterOpenSnapshotReason(FileSystemPath path, SnapshotOpenReason reason)
  {
  }
}
