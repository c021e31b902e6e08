// Stands in for the viewable-collections library's SynchronousScheduler: runs each queued action at once on the caller's thread.
using System;

namespace JetBrains.Collections.Viewable
{
  public sealed class SynchronousScheduler : IScheduler
  {
    public static readonly SynchronousScheduler Instance = new SynchronousScheduler();

    private SynchronousScheduler()
    {
    }

    public bool IsActive => true;

    public bool OutOfOrderExecution => false;

    public void Queue(Action action) => action();
  }
}
