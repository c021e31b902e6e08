// Stands in for the viewable-collections library's SynchronousScheduler: runs each queued action (or task) at once on the caller's thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JetBrains.Collections.Viewable
{
  public sealed class SynchronousScheduler : TaskScheduler, IScheduler
  {
    public static readonly SynchronousScheduler Instance = new SynchronousScheduler();

    private SynchronousScheduler()
    {
    }

    public bool IsActive => true;

    public bool OutOfOrderExecution => false;

    public void Queue(Action action) => action();

    protected override void QueueTask(Task task) => TryExecuteTask(task);

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);

    protected override IEnumerable<Task> GetScheduledTasks() => Array.Empty<Task>();
  }
}
