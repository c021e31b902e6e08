/*
 * Watches the child processes of a process id. Each subscription is scoped by a Lifetime, and
 * readiness is exposed as an observable bool.
 */
using System;
using DPA.Core.Processing.Impl.ProcessTree;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
  public interface IChildProcessesMonitor
  {
    /// <summary>
    /// The predicate gets a child's MonitoringProcessInfo and returns a bool decision, while
    /// onSubscriptionFinished is called back when the subscription ends.
    /// </summary>
    MonitoringProcessInfo StartChildProcessesMonitoring(int processId, Lifetime lifetime,
      Func<MonitoringProcessInfo, bool> onChildProcess, Action onSubscriptionFinished);

    void RequestProcessing(Lifetime lifetime);

    IReadonlyProperty<bool> IsReady { get; }
  }
}
