/*
 * Exposes one signal per listener callback so several subscribers can react to process events.
 * StartNotified carries the process id together with an optional key process id.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace DPA.Core.ControllerScope
{
  public class ProcessListenerEvents : IProcessListenerEvents
  {
    public ISignal<(int processId, int? keyProcessId)> StartNotified { get; } = new Signal<(int processId, int? keyProcessId)>();
    public ISignal<int> ProcessTerminated { get; } = new Signal<int>();
    public ISignal<bool> ProcessWillTerminate { get; } = new Signal<bool>();
    public ISignal<Unit> ProcessNotStarted { get; } = new Signal<Unit>();
  }
}
