/*
 * Fills a frontend controller scope with Rider-specific services. These are the process control
 * flow model and trace category property given to the constructor, the DpaModel read from the
 * solution protocol, and implementations of the notification, ETW installer, environment and
 * collector mode interfaces. A few services are built at once, two more are built later through
 * the RD dispatcher, and the notifications publisher is attached to the solution scope component
 * for as long as the scope lives.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.AvaloniaExternal.Backend.Rider;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Ide.Core.Assembler;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Rider.ControllerScope;
using JetBrains.DPA.Ide.Rider.DpaSolutionScope;
using JetBrains.DPA.Ide.Rider.Monitoring;
using JetBrains.DPA.Ide.Rider.SolutionComponents;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.DPA.Ide.Core.Presentation;

namespace JetBrains.DPA.Ide.Rider.Assembler
{
  public class RiderFrontendControllerScopeConfigurator : IFrontendControllerScopeConfigurator
  {
    private readonly ProcessControlFlowModel myProcessControlFlowModel;
    /// <summary>
    /// Used only as the value for DpaExternalProcess's IReadonlyProperty&lt;string[]&gt;
    /// constructor parameter.
    /// </summary>
    private readonly IReadonlyProperty<string[]> myEnabledTraceCategories;

    public RiderFrontendControllerScopeConfigurator(ProcessControlFlowModel processControlFlowModel, IReadonlyProperty<string[]> enabledTraceCategories)
    {
      myProcessControlFlowModel = processControlFlowModel;
      myEnabledTraceCategories = enabledTraceCategories;
    }

    public void SetupControllerScope(FrontendControllerScope scope)
    {
      var builder = scope.Builder;
      // Most singletons below take this lifetime, which is built from the scope itself, so they
      // end together with the controller scope.
      var lifetime = scope.Builder.Build<Lifetime>();
      builder.Treat<ProcessControlFlowModel>().AsInstance(this.myProcessControlFlowModel);
      builder.Treat<DpaModel>().AsCreatedWith<ISolution>(solution => solution.GetProtocolSolution().GetDpaModel()).AsSingleton(lifetime);
      builder.Treat<IExternalProcessEnvironmentMutator>().AsCreated<RiderEnvironmentMutator>().AsSingleton(lifetime);
      builder.Treat<ICollectorControllerMode>().AsCreated<RiderCollectorControllerMode>().AsSingleton(lifetime);
      builder.Treat<DpaRiderRemoteProcess>().AsIs().AsSingleton(lifetime);
      builder.Treat<RiderFrontendStatisticsSubscription>().AsIs().AsSingleton(lifetime);
      // RiderCollectorHostRunner is the only singleton here registered without the scope lifetime.
      builder.Treat<RiderCollectorHostRunner>().AsIs().AsSingleton();
      builder.Treat<ControllerNotificationsService>().AsIs().AsSingleton(lifetime);
      builder.Treat<INotificationsPublisher>().AsCreated<RiderNotificationsPublisher>().AsSingleton(lifetime);
      builder.Treat<IEtwHostInstaller>().AsCreated<RiderEtwHostInstaller>().AsSingleton(lifetime);
      // The builder resolves DpaExternalProcess's other constructor parameters as usual; only the
      // string-array property is fixed to the stored value.
      builder.Treat<DpaExternalProcess>().AsIs()
        .UsingArguments(ForParameter.OfType<IReadonlyProperty<string[]>>().UseValue(this.myEnabledTraceCategories)).AsSingleton(lifetime);
        
      builder.Treat<MonitoringNavigationComponent>().AsIs().AsSingleton(lifetime);

      builder.Build<ControllerNotificationsService>();
      builder.Build<RiderCollectorHostRunner>();
      builder.Build<MonitoringNavigationComponent>();
      // The queued action runs later on the dispatcher. If the main-thread lifetime has ended by
      // then, it returns without building the subscription or the remote process.
      builder.Build<RdDispatcher>().Queue(() =>
      {
        if (builder.Build<MainThreadLifetime>().Lifetime.IsNotAlive)
          return;
        builder.Build<RiderFrontendStatisticsSubscription>();
        builder.Build<DpaRiderRemoteProcess>();
      });
        
      var solutionScopeComponent = builder.Build<SolutionScopeComponent>();
      // Bracket sets the publisher on the shared solution component now and resets it to null when
      // the lifetime ends. This way the component does not keep a publisher from a scope that has
      // finished.
      lifetime.Bracket<INotificationsPublisher>(
        () => solutionScopeComponent.NotificationsPublisher = builder.Build<INotificationsPublisher>(),
        () => solutionScopeComponent.NotificationsPublisher = null);
    }
  }
}
