// Stands in for the profiler libraries' recent snapshot whose name, size and state follow the disk.
using System;
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public interface ILiveRecentSnapshot : IRecentSnapshot
{
  IProperty<string> Name { get; }
  IProperty<FileSystemPath> IndexFilePath { get; }
  IProperty<DateTime> LastAccessDate { get; }
  IProperty<long> Size { get; }
  IProperty<bool> IsTemporary { get; }
  IProperty<bool> IsIndexFileExists { get; }
}
