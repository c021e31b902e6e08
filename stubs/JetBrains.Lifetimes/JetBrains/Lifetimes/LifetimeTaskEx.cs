// Stands in for the lifetimes library's continuations that run only while a lifetime is alive.
using System;
using System.Threading.Tasks;

namespace JetBrains.Lifetimes;

public static class LifetimeTaskEx
{
  public static Task ContinueWith(this Task task, Action<Task> action, Lifetime lifetime, TaskContinuationOptions options, TaskScheduler scheduler) =>
    task.ContinueWith(t => { if (lifetime.IsAlive) action(t); }, default, options, scheduler);

  public static Task ContinueWith<T>(this Task<T> task, Action<Task<T>> action, Lifetime lifetime, TaskContinuationOptions options, TaskScheduler scheduler) =>
    task.ContinueWith(t => { if (lifetime.IsAlive) action(t); }, default, options, scheduler);

  public static Task<TResult> ContinueWith<TResult>(this Task task, Func<Task, TResult> func, Lifetime lifetime, TaskContinuationOptions options, TaskScheduler scheduler) =>
    task.ContinueWith(t =>
    {
      lifetime.ThrowIfNotAlive();
      return func(t);
    }, default, options, scheduler);
}
