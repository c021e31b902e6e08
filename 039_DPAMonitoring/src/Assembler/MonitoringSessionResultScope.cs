/*
 * Builds a child dependency scope for a monitoring session's results, layered over the given
 * parent builders. Objects the caller already holds are registered as fixed instances, while the
 * tick calculator and the data container are created on first request and kept as singletons until
 * the lifetime ends.
 */
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.SolutionComponents;
using DPA.Monitoring.Services;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using BeatyBit.Armature;

namespace DPA.Monitoring.Assembler;

public class MonitoringSessionResultScope : StandardScope
{
  public MonitoringSessionResultScope(Lifetime lifetime,
    IProcessorFacade.SessionStartingArgs startingArgs, ProtocolSession protocolSession,
    IMonitoringSessionStatistics sessionStatistics, ProcessLifetime processLifetime, params Builder[] parentBuilders) :
    base(lifetime, parentBuilders)
  {
    Builder.Treat<ProtocolSession>().AsInstance(protocolSession);
    Builder.Treat<IProcessorFacade.SessionStartingArgs>().AsInstance(startingArgs);
    Builder.Treat<ClrSessionTickCalculator>().AsIs().AsSingleton(lifetime);

    Builder.Treat<IMonitoringSessionStatistics>().AsInstance(sessionStatistics);
    Builder.Treat<ProcessLifetime>().AsInstance(processLifetime);
    // Every request for the interface resolves to the same shared MonitoringSessionDataContainer
    // for this scope.
    Builder.Treat<IMonitoringSessionDataContainer>().AsCreated<MonitoringSessionDataContainer>().AsSingleton(lifetime);
  }
}
