using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>
  /// A hot-reload delta the runtime applied: the methods it changed get their symbols again, so breakpoints rebind in
  /// the updated module.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftHotReloadEventsProcessor
  {
    [Injected] public SoftDebuggerSession Session { get; protected internal set; }

    public void HandleEnCUpdateEvent([NotNull] EnCUpdateEvent @event) =>
      Session.BreakpointsManager.RebindBreakpointsForModule(@event.Module);

    public void HandleMethodUpdateEvent([NotNull] MethodUpdateEvent @event) =>
      Session.BreakpointsManager.RebindBreakpointsForModule(@event.Method.DeclaringType.Module);
  }
}
