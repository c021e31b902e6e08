// Stands in for the profiler engine's order of threads: the main thread first, then by name, then by id.
using System;
using System.Collections.Generic;
using JetBrains.Common.Timeline.EventLog.Interface;

namespace JetBrains.DotTrace.Features.Timeline.Threads;

public static class ThreadIdComparer
{
  public static IComparer<ThreadId> Build(IThreadDescriptorProvider descriptors, IThreadNameProvider names) =>
    Comparer<ThreadId>.Create((x, y) =>
    {
      var result = descriptors.IsMainThread(y).CompareTo(descriptors.IsMainThread(x));
      if (result == 0) result = string.Compare(names.GetName(x), names.GetName(y), StringComparison.Ordinal);
      return result != 0 ? result : x.Value.CompareTo(y.Value);
    });
}
