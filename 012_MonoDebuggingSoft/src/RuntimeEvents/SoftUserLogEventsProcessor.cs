using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>Hands what the program logs through System.Diagnostics.Debugger.Log on as the session's target debug output.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftUserLogEventsProcessor
  {
    [Injected] public SoftDebuggerSession Session { get; protected internal set; }

    public void HandleUserLogEvents([NotNull] UserLogEvent @event) =>
      Session.OnTargetDebug(@event.Level, @event.Category, @event.Message);
  }
}
