// Stands in for the platform's threading helpers: an action queued to run after a delay while the lifetime lives.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public static class IThreadingEx
{
  public static void QueueAt(IShellLocks shellLocks, Lifetime lifetime, string name, TimeSpan delay, Action action) =>
    Task.Delay(delay).ContinueWith(_ => shellLocks.ExecuteOrQueue(lifetime, name, action));
}
