// Stands in for the host platform's threading services (primary thread, groups of tasks).
using System;

namespace JetBrains.Application.Threading;

public interface IThreading
{
  // Runs the action on the primary thread: at once when called there, else later.
  void ExecuteOrQueue(string name, Action action);
}
