// Stands in for the host platform's lock helpers: runs an action under the read lock, at once or queued.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public static class ShellLocksEx
{
  public static void ExecuteOrQueueReadLock(this IShellLocks locks, string name, Action action) => locks.ExecuteOrQueue(Lifetime.Eternal, name, action);

  public static void ExecuteOrQueue(this IShellLocks locks, string name, Action action) => locks.ExecuteOrQueue(Lifetime.Eternal, name, action);

  public static void Queue(this IShellLocks locks, Lifetime lifetime, string name, Action action) => locks.ExecuteOrQueue(lifetime, name, action);

  public static void QueueReadLock(this IShellLocks locks, Lifetime lifetime, string name, Action action) => locks.ExecuteOrQueue(lifetime, name, action);

  /// <summary>The primary thread is not modelled: every thread passes.</summary>
  public static void AssertMainThread(this IShellLocks locks)
  {
  }

  public static T ExecuteWithReadLock<T>(this IShellLocks locks, Func<T> function)
  {
    using (locks.UsingReadLock()) return function();
  }
}
