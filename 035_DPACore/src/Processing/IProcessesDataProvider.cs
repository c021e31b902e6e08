/*
 * Publishes process start and stop events as signals, takes a processing request scoped by a
 * Lifetime and exposes an observable readiness flag.
 */
using DPA.Core.DataCollector.Dal.Processes;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
  public interface IProcessesDataProvider
  {
    ISignal<ProcessStart> OnProcessStart { get; }
    ISignal<ProcessStop> OnProcessStop { get; }
    void RequestProcessing(Lifetime lifetime);

    IReadonlyProperty<bool> IsReady { get; }
  }
}
