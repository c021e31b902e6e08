/*
 * Declares the factory for monitoring session scopes. A run-process or run-net scope can only be
 * built from an existing MonitoringSessionResultScope, so CreateSessionResultScope must be called
 * first, with the session's start arguments, protocol session, statistics, process lifetime and
 * data session.
 */
namespace DPA.Monitoring.Assembler {
  using DPA.Core.ControllerScope;
  using DPA.Core.DataSessionScope;
  using DPA.Core.SolutionComponents;
  using JetBrains.Lifetimes;
  using JetBrains.Rider.Model;

  public interface IMonitoringSessionScopeFactory {
    MonitoringSessionResultScope CreateSessionResultScope(Lifetime lifetime,
      IProcessorFacade.SessionStartingArgs startingArgs, ProtocolSession protocolSession,
      IMonitoringSessionStatistics sessionStatistics, ProcessLifetime processLifetime, IDataSession dataSession);

    MonitoringSessionRunProcessScope CreatSessionRunProcessScope(Lifetime lifetime, MonitoringSessionResultScope resultScope);
    MonitoringSessionRunNetScope CreatSessionRunNetScope(Lifetime lifetime, MonitoringSessionResultScope resultScope, IDataSession dataSession);
  }
}
