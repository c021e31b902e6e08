// Stands in for the viewable-collections library's scheduler extensions: running or queueing an action, a task scheduler that runs tasks on a scheduler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class SchedulerEx
  {
    /// <summary>Runs the action at once when on the scheduler's thread, else queues it; nothing runs once the lifetime has ended.</summary>
    public static void InvokeOrQueue(this IScheduler scheduler, Lifetime lifetime, Action action)
    {
      if (scheduler.IsActive) { if (lifetime.IsAlive) action(); }
      else scheduler.Queue(() => { if (lifetime.IsAlive) action(); });
    }

    /// <summary>A scheduler that queues actions as tasks on the task scheduler.</summary>
    public static IScheduler AsIScheduler(this TaskScheduler scheduler, bool outOfOrderExecution) => new TaskSchedulerScheduler(scheduler, outOfOrderExecution);

    private sealed class TaskSchedulerScheduler(TaskScheduler scheduler, bool outOfOrderExecution) : IScheduler
    {
      public bool IsActive => TaskScheduler.Current == scheduler;
      public bool OutOfOrderExecution => outOfOrderExecution;
      public void Queue(Action action) => Task.Factory.StartNew(action, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);
    }

    public static TaskScheduler AsTaskScheduler(this IScheduler scheduler) => new SchedulerTaskScheduler(scheduler);

    private sealed class SchedulerTaskScheduler : TaskScheduler
    {
      private readonly IScheduler myScheduler;

      public SchedulerTaskScheduler(IScheduler scheduler) => myScheduler = scheduler;

      protected override void QueueTask(Task task) => myScheduler.Queue(() => TryExecuteTask(task));

      protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => myScheduler.IsActive && TryExecuteTask(task);

      protected override IEnumerable<Task> GetScheduledTasks() => Enumerable.Empty<Task>();
    }
  }
}
