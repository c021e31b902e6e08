using System;
using System.Threading.Tasks;
using JetBrains.Common.Util;
using JetBrains.Lifetimes;

namespace DPA.Core.Util.Tasks
{
  /// <summary>
  /// Creates the task schedulers; each one runs its tasks on the thread pool.
  /// </summary>
  public class TaskSchedulerManager : ITaskSchedulerManager
  {
    public ITaskScheduler CreateTaskScheduler(Lifetime lifetime, Func<IDisposable> taskBracketsFactory, string moniker) =>
      new TaskScheduler(lifetime, this, new ThreadPoolTasks(), taskBracketsFactory, moniker);

    private class ThreadPoolTasks : ICanScheduleTask
    {
      public Task Schedule(Action<IExecutionController> task) => Task.Run(() => task(null));

      public Task<T> Schedule<T>(Func<IExecutionController, T> task) => Task.Run(() => task(null));
    }
  }
}
