// Stands in for the host platform's threading services (primary thread, groups of tasks).
using System;

namespace JetBrains.Application.Threading;

public interface IThreading
{
  GroupingEvents GroupingEvents { get; }

  ReentrancyGuard ReentrancyGuard { get; }
  // Runs the action on the primary thread: the host here plays that thread, so the action runs at once.
  void ExecuteOrQueue(string name, Action action) => action();
}
