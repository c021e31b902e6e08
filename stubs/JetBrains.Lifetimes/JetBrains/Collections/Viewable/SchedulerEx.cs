// Stands in for the viewable-collections library's scheduler extensions: a task scheduler that runs tasks on a scheduler.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JetBrains.Collections.Viewable
{
  public static class SchedulerEx
  {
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
