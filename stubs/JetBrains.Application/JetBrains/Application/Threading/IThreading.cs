// Stands in for the host platform's threading services (primary thread, groups of tasks).
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public interface IThreading
{
  GroupingEvents GroupingEvents { get; }

  ReentrancyGuard ReentrancyGuard { get; }
  // Runs the action on the primary thread: the host here plays that thread, so the action runs at once.
  void ExecuteOrQueue(string name, Action action) => action();
  // The same, skipped once the lifetime has ended.
  void ExecuteOrQueue(Lifetime lifetime, string name, Action action) => ReentrancyGuard.ExecuteOrQueue(lifetime, name, action);

  // The primary thread's dispatcher: the host plays that thread, so what it is asked to invoke runs at once.
  IThreading Dispatcher => this;

  void Invoke(string name, Action action) => action();
}
