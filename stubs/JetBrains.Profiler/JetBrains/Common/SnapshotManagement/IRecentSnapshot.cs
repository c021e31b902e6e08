// Stands in for the profiler libraries' entry of the recent-snapshots list: one snapshot on disk.
using System.Collections.Generic;
using JetBrains.DataFlow;
using JetBrains.Profiler.Configuration;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public interface IRecentSnapshot
{
  string Id { get; }
  IProperty<string> Name { get; }
  FileSystemPath SnapshotPath { get; }
  IProperty<FileSystemPath> IndexFilePath { get; }
  string ProcessName { get; }
  ProfileConfiguration Configuration { get; }
  bool ContainsModuleFrom(IReadOnlySet<string> moduleFileNames);
}
