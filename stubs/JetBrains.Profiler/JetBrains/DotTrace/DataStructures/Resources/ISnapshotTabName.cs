// Stands in for the profiler libraries' snapshot component that may change the title of the snapshot's tab; by default the title stays.
using System;

namespace JetBrains.DotTrace.DataStructures.Resources;

public interface ISnapshotTabName
{
  void AlterTitle(string title, Action<string> setTitle)
  {
  }
}
