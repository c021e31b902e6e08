// Stands in for the host platform's read/write locks and primary-thread access.
using System;
using System.Threading.Tasks;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public interface IShellLocks : IThreading
{
  TaskHost Tasks { get; }

  IDisposable UsingReadLock();

  void ExecuteOrQueue(Lifetime lifetime, string name, Action action);

  JetBrains.Threading.GroupingEvent CreateGroupingEvent(Lifetime lifetime, string name, TimeSpan waitTime, Action action);

  // Runs the action on the primary thread (played by the caller's thread here) while the lifetime lives.
  Task StartMainUnguarded(Lifetime lifetime, Action action, string name = null) =>
    lifetime.TryExecute(action) ? Task.CompletedTask : Task.FromCanceled(new System.Threading.CancellationToken(true));

  // The same under the read lock, which is not modelled.
  Task StartMainRead(Lifetime lifetime, Action action) => StartMainUnguarded(lifetime, action);

  // Runs the asynchronous action on the thread pool while the lifetime lives.
  Task StartBackgroundAsync(Lifetime lifetime, Func<Task> action) => lifetime.StartAsync(TaskScheduler.Default, action);

  void Queue(Lifetime lifetime, string name, Action action) => ExecuteOrQueue(lifetime, name, action);

  TimedActions TimedActions => new TimedActions();

  // The host's thread plays the primary thread and holds the read lock.
  bool IsOnMainThreadGuarded() => true;

  bool IsReadAccessAllowed() => true;
}
