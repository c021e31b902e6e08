// Stands in for the host platform's task schedulers of the primary thread: tasks run at once on the caller's thread here.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JetBrains.Application.Threading.Tasks;

public sealed class InlineTaskScheduler : TaskScheduler
{
  public static readonly InlineTaskScheduler Instance = new();

  protected override void QueueTask(Task task) => TryExecuteTask(task);

  protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);

  protected override IEnumerable<Task> GetScheduledTasks() => new Task[0];
}
