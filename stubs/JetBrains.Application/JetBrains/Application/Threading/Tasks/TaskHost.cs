// Stands in for the host platform's task host: tasks of the primary thread run at once on the caller's thread, free-threaded ones on the thread pool.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading.Tasks;

public class TaskHost
{
  public TaskScheduler Scheduler => InlineTaskScheduler.Instance;

  public TaskScheduler GuardedMainThreadScheduler => InlineTaskScheduler.Instance;

  public TaskScheduler UnguardedMainThreadScheduler => InlineTaskScheduler.Instance;

  public TaskFactory Factory { get; } = new(InlineTaskScheduler.Instance);

  public Task StartNew(Lifetime lifetime, Scheduling scheduling, Action action) =>
    Task.Factory.StartNew(() => { if (lifetime.IsAlive) action(); }, default, TaskCreationOptions.None, SchedulerOf(scheduling));

  public Task<T> StartNew<T>(Lifetime lifetime, Scheduling scheduling, Func<T> func) =>
    Task.Factory.StartNew(() => lifetime.IsAlive ? func() : throw new OperationCanceledException(), default, TaskCreationOptions.None, SchedulerOf(scheduling));

  public Task YieldToIfNeeded(Lifetime lifetime, Scheduling scheduling = Scheduling.MainGuard) => Task.CompletedTask;

  public Task YieldIfNeeded(Lifetime lifetime) => Task.CompletedTask;

  private TaskScheduler SchedulerOf(Scheduling scheduling) => scheduling == Scheduling.FreeThreaded ? TaskScheduler.Default : Scheduler;
}
