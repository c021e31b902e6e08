/*
 * Scheduler checks that impose nothing. GetTask returns the delegate it is given,
 * IsSchedulerThread reports true for any scheduler, and both AssertCurrentThread overloads have
 * empty bodies.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Common.Util;

namespace DPA.Core.Util.Tasks
{
  public static class TaskSchedulerAsserts
  {
    public static Action<IExecutionController> GetTask(TaskScheduler scheduler, Action<IExecutionController> task)
    {
      return task;
    }

    public static Func<IExecutionController, T> GetTask<T>(TaskScheduler scheduler, Func<IExecutionController, T> task)
    {
      return task;
    }
    
    public static bool IsSchedulerThread(this ITaskScheduler taskScheduler)
    {
      return true;
    }

    /// <summary>
    /// AssertionMethod only informs code analysis; with the empty body, the call has no effect at
    /// run time.
    /// </summary>
    [AssertionMethod]
    public static void AssertCurrentThread(this ITaskScheduler taskScheduler)
    {
    }

    [AssertionMethod]
    public static void AssertCurrentThread(this ITaskSchedulerManager taskSchedulerManager)
    {
    }
  }
}
