// Stands in for the profiler libraries' recent snapshot whose name, size and state follow the disk.
using System;
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.Common.SnapshotManagement;

public interface ILiveRecentSnapshot : IRecentSnapshot
{
  // Where the index was unpacked to, when it was; the same as IndexFilePath otherwise.
  IProperty<FileSystemPath> UnpackedIndexFilePath { get; }
  IProperty<long> UnpackedSize { get; }
  IProperty<DateTime> LastAccessDate { get; }
  IProperty<long> Size { get; }
  IProperty<bool> IsTemporary { get; }
  IProperty<bool> IsIndexFileExists { get; }
  DateTime StartTimeUtc { get; }
  // The profiling type that the profiler wrote into the snapshot; null when it is not known.
  string ProfilingType { get; }
}
