using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>Reports the runtime's threads as they start and end; the threads manager asks the runtime for the live ones.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftThreadEventsProcessor
  {
    [Injected] public SoftDebuggerSession Session { get; protected internal set; }

    public void HandleThreadStartEvents([NotNull] ThreadStartEvent @event) =>
      Session.Logger.Trace($"Thread started: {@event.Thread.Id}");

    public void HandleThreadDeathEvents([NotNull] ThreadDeathEvent @event) =>
      Session.Logger.Trace($"Thread ended: {@event.Thread.Id}");
  }
}
