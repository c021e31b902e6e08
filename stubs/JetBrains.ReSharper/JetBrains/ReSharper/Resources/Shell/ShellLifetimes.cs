// Stands in for the IDE's shell tasks under a lifetime: runs the action on the thread pool while the lifetime lives (the IDE's read lock is not modelled).
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.ReSharper.Resources.Shell;

public static class ShellLifetimes
{
  public static Task StartMainRead(this Lifetime lifetime, Action action) => StartBackgroundRead(lifetime, () =>
  {
    action();
    return true;
  }, false);

  // The primary thread is played by the caller's thread: the action runs at once while the lifetime lives.
  public static Task StartMainUnguarded(Lifetime lifetime, Action action) =>
    lifetime.TryExecute(action) ? Task.CompletedTask : Task.FromCanceled(new System.Threading.CancellationToken(true));

  public static Task<T> StartBackgroundRead<T>(Lifetime lifetime, Func<T> function) => StartBackgroundRead(lifetime, function, false);

  public static Task<T> StartBackgroundRead<T>(Lifetime lifetime, Func<T> function, bool retryOnWriteLock) =>
    Task.Run(() =>
    {
      if (!lifetime.IsAlive) throw new OperationCanceledException();
      return function();
    });
}
