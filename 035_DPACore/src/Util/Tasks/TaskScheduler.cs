/*
 * Runs callbacks through an ICanScheduleTask, each under an AsyncLifetime that tracks the task and
 * supplies its cancellation token. When a brackets factory is given, every callback runs inside
 * the IDisposable it returns, which is disposed when the callback finishes or throws. The
 * ScheduleWithGlobalLifetime variants all share one AsyncLifetime made in the constructor from the
 * given lifetime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Util.Tasks
{
  public class TaskScheduler : ITaskScheduler
  {
    public TaskScheduler(Lifetime globalTasksLifetime, 
      ITaskSchedulerManager taskSchedulerManager, [NotNull] ICanScheduleTask canScheduleTask,
      [CanBeNull] Func<IDisposable> taskBracketsFactory,
      string moniker)
    {
      // The shared lifetime is named after the outer lifetime's id with " tasks" appended.
      myGlobalTasksLifetime = new AsyncLifetime(globalTasksLifetime, $"{globalTasksLifetime.Id} tasks");
      SchedulerManager = taskSchedulerManager;
      myCanScheduleTask = canScheduleTask ?? throw new ArgumentNullException(nameof(canScheduleTask));
      myTaskBracketsFactory = taskBracketsFactory;
      myMoniker = moniker;
    }
    
    public ITaskSchedulerManager SchedulerManager { get; }

    public Task Schedule(AsyncLifetime taskLifetime, Action<CancellationToken> task, string taskName = null)
    {
      // Scheduling happens inside taskLifetime.TrackTask, so the returned task is the one that
      // lifetime tracks.
      return taskLifetime.TrackTask(() => myCanScheduleTask.Schedule(TaskSchedulerAsserts.GetTask(this, ec =>
      {
        // With no factory this expression is null, and a using statement on null does nothing.
        using (myTaskBracketsFactory?.Invoke())
        {
          // The callback gets the lifetime's token, not the argument the scheduled delegate
          // receives.
          task(taskLifetime.Token);
        }
      })));
    }

    public Task<T> Schedule<T>(AsyncLifetime taskLifetime, Func<CancellationToken, T> task, string taskName = null)
    {
      return taskLifetime.TrackTask(() => myCanScheduleTask.Schedule(TaskSchedulerAsserts.GetTask(this, ec =>
      {
        using (myTaskBracketsFactory?.Invoke())
        {
          return task(taskLifetime.Token);
        }
      })));
    }
    
    public Task ScheduleWithGlobalLifetime(Action<CancellationToken> task, string taskName)
    {
      return Schedule(myGlobalTasksLifetime, task, taskName);
    }

    public Task<T> ScheduleWithGlobalLifetime<T>(Func<CancellationToken, T> task, string taskName)
    {
      return Schedule(myGlobalTasksLifetime, task, taskName);
    }

    private static readonly ILogger ourLog = Logger.GetLogger<TaskScheduler>();

    private readonly AsyncLifetime myGlobalTasksLifetime;
    private readonly ICanScheduleTask myCanScheduleTask;
    
    [CanBeNull]
    private readonly Func<IDisposable> myTaskBracketsFactory;
    private readonly string myMoniker;
  }
}
