// Stands in for the platform's timed actions: runs a named action once after a delay, while its lifetime lives.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public sealed class TimedActions
{
  public void Queue(Lifetime lifetime, string name, Action action, TimeSpan delay) =>
    Task.Delay(delay).ContinueWith(_ => lifetime.TryExecute(action), TaskScheduler.Default);
}
