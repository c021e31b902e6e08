// Stands in for the platform's sequential task scheduler: runs its tasks one after another, in order, on the
// scheduler it is given.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;

namespace JetBrains.Util.Concurrency.Threading
{
  public class SequentialScheduler : TaskScheduler, IScheduler
  {
    private readonly TaskScheduler myUnderlying;
    private readonly Queue<Task> myQueue = new Queue<Task>();
    private bool myRunning;

    public SequentialScheduler(string id, TaskScheduler underlying = null)
    {
      Id = id;
      myUnderlying = underlying ?? Default;
    }

    public new string Id { get; }

    /// <summary>True inside one of its own tasks.</summary>
    public bool IsActive => Current == this;

    public bool OutOfOrderExecution => false;

    public void Queue(Action action) => Task.Factory.StartNew(action, default, TaskCreationOptions.None, this);

    protected override void QueueTask(Task task)
    {
      lock (myQueue)
      {
        myQueue.Enqueue(task);
        if (myRunning) return;
        myRunning = true;
      }
      Task.Factory.StartNew(RunQueued, default, TaskCreationOptions.None, myUnderlying);
    }

    private void RunQueued()
    {
      while (true)
      {
        Task next;
        lock (myQueue)
        {
          if (myQueue.Count == 0)
          {
            myRunning = false;
            return;
          }
          next = myQueue.Dequeue();
        }
        TryExecuteTask(next);
      }
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;

    protected override IEnumerable<Task> GetScheduledTasks()
    {
      lock (myQueue) return myQueue.ToArray();
    }
  }
}
