/*
 * Gathers file paths into batches. Fire queues a path and signals a grouping event with a 2000 ms
 * interval. When that event fires, the queue is drained into a list and the handler runs once with
 * the whole batch. If the drain finds no paths, the handler is skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.Rider.Roslyn.Host.SourceGenerators;

public class RoslynGeneratedFileRefreshEvent
{
  private readonly GroupingEvent myFilesRefreshEvent;
  private readonly ConcurrentQueue<VirtualFileSystemPath> myPathsToRefresh = new();

  public RoslynGeneratedFileRefreshEvent(Lifetime lifetime, ISolution solution, Action<IReadOnlyList<VirtualFileSystemPath>> handler)
  {
    myFilesRefreshEvent =
      solution.Locks.GroupingEvents[Rgc.Invalidation].CreateEvent(lifetime, "Refresh event", TimeSpan.FromMilliseconds(2000), null);
    myFilesRefreshEvent.Outgoing.Advise(lifetime, _ =>
    {
      List<VirtualFileSystemPath>? paths = null;
      // Paths added while the drain is running are included in this batch.
      while (myPathsToRefresh.TryDequeue(out var path))
      {
        // The list is only created once a path is found, so an empty drain allocates nothing.
        paths ??= new List<VirtualFileSystemPath>();
        paths.Add(path);
      }
      if (paths == null)
        return;

      handler.Invoke(paths);
    });
  }

  public void Fire(VirtualFileSystemPath path)
  {
    myPathsToRefresh.Enqueue(path);
    myFilesRefreshEvent.FireIncoming();
  }

}
