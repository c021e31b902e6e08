using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Threading;

namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// Handle events from internal and external symbols through a queue
  /// <see cref="ProcessEvents"/> - actors's handler in queue
  /// <see cref="myChangedSignal"/> - will be fired after handle of Symbols Loaded signal
  /// </summary>
  public class SymbolsEventHandler
  {
    /// <summary>
    /// Unbounded capacity, so SendBlocking should never wait for queue space.
    /// </summary>
    private readonly Actor<Unit> myActor;

    public ISignal<Unit> Changed => myChangedSignal;

    private readonly Signal<Unit> myChangedSignal = new Signal<Unit>();

    public SymbolsEventHandler([NotNull] Lifetime moduleLifetime)
    {
      myActor = new Actor<Unit>("Symbols Changes Processor", moduleLifetime, ProcessEvents, null, int.MaxValue);
    }

    public void SymbolsChanged()
    {
      // Each change queues one event, and each event fires Changed once, so bursts are not
      // coalesced.
      myActor.SendBlocking(Unit.Instance);
    }

    private void ProcessEvents([UsedImplicitly] Unit _)
    {
      myChangedSignal.Fire();
    }
  }
}
