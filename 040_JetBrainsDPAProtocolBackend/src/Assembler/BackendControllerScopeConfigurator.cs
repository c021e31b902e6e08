/*
 * Registers the controller-scope services in the scope's builder, binding the given protocol
 * solution as a ready instance and the mediators, listeners, setters and processor facade
 * providers as lifetime-bound singletons. After registration it builds the aborted-session
 * notification and both process listeners at once, so their constructors run during setup. The ETW
 * host status setter is built only when the resolved collector controller mode is ETW.
 */
using System;
using BeatyBit.Armature;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.SolutionComponents.DPA;
using DPA.Monitoring.Services;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Protocol.Backend.ControllerScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Backend.Assembler;

public class BackendControllerScopeConfigurator : IControllerScopeConfigurator
{
  /// <summary>
  /// Held only to be registered as an instance, so every resolution of DpaProtocolSolution in this
  /// scope returns this same object.
  /// </summary>
  private DpaProtocolSolution dpaProtocolSolution;

  public BackendControllerScopeConfigurator(DpaProtocolSolution dpaProtocolSolution)
  {
    this.dpaProtocolSolution = dpaProtocolSolution;
  }

  public void SetupControllerScope(global::DPA.Core.Assembler.ControllerScope scope, Lifetime lifetime)
  {
    var builder = scope.Builder;

    builder.Treat<DpaProtocolSolution>().AsInstance(dpaProtocolSolution);

    builder.Treat<ICollectorControllerMode>().AsCreated<BackendCollectorControllerMode>().AsSingleton(lifetime);

    // Not registered as a singleton: the Func is bound to GetNextSessionId of a generator the
    // builder creates, so each call of the Func asks that generator for the next session id.
    builder.Treat<Func<MediatorSessionId>>()
      .AsCreatedWith<MediatorSessionIdGenerator>(generator => generator.GetNextSessionId);
    builder.Treat<VsMediator>().AsIs().AsSingleton(lifetime);
    builder.Treat<IRiderMediator>().AsCreated<RiderMediator>().AsSingleton(lifetime);

    builder.Treat<RiderProcessListener>().AsIs().AsSingleton(lifetime);
    builder.Treat<VsProcessListener>().AsIs().AsSingleton(lifetime);

    builder.Treat<BackendDpaEtwHostStatusSetter>().AsIs().AsSingleton(lifetime);
    builder.Treat<DpaProcessorFacadeProvider>().AsIs().AsSingleton(lifetime);
    builder.Treat<MonitoringProcessorFacadeProvider>().AsIs().AsSingleton(lifetime);
    // Consumers of IProcessorFacadeProvider[] get both singleton providers in a fixed order, the
    // DPA provider first and the monitoring provider second.
    builder.Treat<IProcessorFacadeProvider[]>().AsCreatedWith<DpaProcessorFacadeProvider, MonitoringProcessorFacadeProvider>(
      (dpaProvider, monitoringProvider) => new IProcessorFacadeProvider[] {dpaProvider, monitoringProvider}).AsSingleton(lifetime);

    builder.Treat<BackendSessionAbortedNotification>().AsIs().AsSingleton(lifetime);

    // Building here creates the singleton now rather than on first use; for VsProcessListener this
    // matters because its constructor attaches the protocol call handlers.
    builder.Build<BackendSessionAbortedNotification>();

    builder.Build<RiderProcessListener>();
    builder.Build<VsProcessListener>();

    // Building ICollectorControllerMode creates the BackendCollectorControllerMode singleton; in
    // any mode other than ETW the status setter stays registered but is not created here.
    if (builder.Build<ICollectorControllerMode>().Mode == CollectorControllerMode.ETW)
    {
      builder.Build<BackendDpaEtwHostStatusSetter>();
    }
  }
}
