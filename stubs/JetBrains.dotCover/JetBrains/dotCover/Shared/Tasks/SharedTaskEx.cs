// Stands in for the coverage engine's task helpers: continuations that pass on faults and cancellation.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.dotCover.Shared.Tasks;

public static class SharedTaskEx
{
  public static Task<TResult> ContinueWithExceptionPropagation<T, TResult>(this Task<T> task, Func<T, TResult> func, Lifetime lifetime, TaskScheduler scheduler) =>
    task.ContinueWith(t =>
    {
      lifetime.ThrowIfNotAlive();
      return func(t.Result);
    }, default, TaskContinuationOptions.None, scheduler);

  public static Task ContinueWithExceptionPropagation<T>(this Task<T> task, Action<T> action, Lifetime lifetime, TaskScheduler scheduler) =>
    task.ContinueWith(t =>
    {
      lifetime.ThrowIfNotAlive();
      action(t.Result);
    }, default, TaskContinuationOptions.None, scheduler);

  public static void OnSuccess<T>(this Task<T> task, Action<T> action) =>
    task.ContinueWith(t => action(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously);

  public static void LogOnFaulted(this Task task, JetBrains.Util.ILogger logger) =>
    task.ContinueWith(t => logger.Error(t.Exception!.ToString()), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
}
