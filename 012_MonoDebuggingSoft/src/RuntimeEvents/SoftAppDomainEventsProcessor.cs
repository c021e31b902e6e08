using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>Keeps the session's domain infos in step with the runtime's application domains.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftAppDomainEventsProcessor
  {
    [Injected] public SoftDebuggerSession Session { get; protected internal set; }

    public void HandleAppDomainCreateEvents([NotNull] AppDomainCreateEvent @event) =>
      Session.AppDomainsManager.GetOrCreateAppDomainInfo(@event.Domain);

    /// <summary>The domain's info goes, and with its lifetime the infos of its assemblies and modules.</summary>
    public void HandleAppDomainUnloadEvents([NotNull] AppDomainUnloadEvent @event) =>
      Session.AppDomainsManager.RemoveAppDomianInfo(@event.Domain);
  }
}
