/*
 * Sets up a dependency-injection scope for the frontend controller on top of the parent builders.
 * The constructor registers the services it is given as fixed instances. It creates process, ETW
 * and EventPipe components as singletons tied to the scope's lifetime, and picks the collector
 * implementations from the ICollectorControllerMode resolved at build time. Protocol objects are
 * read from a DpaExternalProcess. After the configurator adds its own registrations, the ETW host
 * controller is built at once, but only in ETW mode.
 */
using System;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Etw;
using DPA.Core.DataCollector.EventPipe;
using DPA.Core.ShellComponents;
using JetBrains.Annotations;
using JetBrains.Application.I18n;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Help;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Util.Concurrency.Threading;
using BeatyBit.Armature;
using DPA.Core.SolutionComponents;
using DPA.Core.Session;
using DPA.Core.Util;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using BeatyBit.Armature.Core;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Rd.Base;
#nullable disable
namespace JetBrains.DPA.Ide.Core.Assembler
{
  public class FrontendControllerScope : StandardScope
  {
    public FrontendControllerScope(
      Lifetime scopeLifetime,
      ExternalProcessKind processKind,
      MainThreadLifetime mainThreadLifetime,
      SequentialScheduler scheduler,
      SolutionScopeComponent solutionScopeComponent,
      FrontendControllerComponents controllerComponents,
      IFrontendControllerScopeConfigurator configurator,
      [CanBeNull] IDotTraceViewerApi dotTraceViewerApi,
      params Builder[] parentBuilders)
      : base(scopeLifetime, parentBuilders)
    {
      // This Lifetime, resolved from the scope's own builder, bounds every singleton registered
      // below.
      Lifetime lifetime = Builder.Build<Lifetime>();
      // Constructor arguments and the component bundle are registered as ready instances, so the
      // scope shares the caller's objects instead of creating new ones.
      Builder.Treat<ExternalProcessKind>((object) null).AsInstance(processKind);
      Builder.Treat<MainThreadLifetime>((object) null).AsInstance(mainThreadLifetime);
      Builder.Treat<IShellLocks>((object) null).AsInstance(controllerComponents.ShellLocks);
      Builder.Treat<IThreading>((object) null).AsInstance(controllerComponents.Threading);
      Builder.Treat<ISettingsStore>((object) null).AsInstance(controllerComponents.SettingsStore);
      Builder.Treat<ISolutionStatistics>((object) null).AsInstance(controllerComponents.Statistics);
      Builder.Treat<IDpaUsagesCollector>((object) null).AsInstance(controllerComponents.DpaUsagesCollector);
      Builder.Treat<IProcessStartInfoPatcher>((object) null).AsInstance(controllerComponents.ProcessStartInfoPatcher);
      Builder.Treat<ISolution>((object) null).AsInstance(controllerComponents.Solution);
      Builder.Treat<SolutionModel>((object) null).AsInstance(controllerComponents.SolutionModel);
      Builder.Treat<RdDispatcher>((object) null).AsInstance(controllerComponents.RdDispatcher);
      Builder.Treat<ILocalizationEnvProvider>((object) null).AsInstance(controllerComponents.LocalizationEnvProvider);
      // Registered through a delegate, so HelpSystem is read from the bundle when it is first
      // built, not at registration time.
      Builder.Treat<HelpSystem>((object) null).AsCreatedWith(() => controllerComponents.HelpSystem);
      // A null viewer API falls back to a stub singleton, so IDotTraceViewerApi can always be
      // resolved.
      if (dotTraceViewerApi != null)
        Builder.Treat<IDotTraceViewerApi>((object) null).AsInstance(dotTraceViewerApi);
      else
        Builder.Treat<IDotTraceViewerApi>((object) null).AsCreated<DotTraceViewerApiStub>((object) null).AsSingleton(lifetime);
      Builder.Treat<SolutionScopeComponent>((object) null).AsInstance(solutionScopeComponent);
      Builder.Treat<SequentialScheduler>((object) null).AsInstance(scheduler);
      Builder.Treat<ILogsCollector>((object) null).AsCreated<DefaultLogsCollector>((object) null).AsSingleton(lifetime);
      Builder.Treat<IEtwHostStatus>((object) null).AsCreated<EtwHostStatus>((object) null).AsSingleton(lifetime);
      Builder.Treat<IEtwHostController>((object) null).AsCreated<EtwHostController>((object) null).AsSingleton(lifetime);
      // Both concrete providers are registered so that either one can be built by its own type in
      // the selector below.
      Builder.Treat<EtwCollectorControllerProvider>((object) null).AsIs().AsSingleton(lifetime);
      Builder.Treat<EventPipeCollectorControllerProvider>((object) null).AsIs().AsSingleton(lifetime);
      // ETW mode gives the ETW provider; any other mode gives the EventPipe one. Because the
      // result is a singleton, the mode is read only once per lifetime. ICollectorControllerMode
      // is not registered in this constructor, so it must be resolvable from the parent builders
      // or the configurator by the time it is built.
      Builder.Treat<ICollectorControllerProvider>((object) null).AsCreatedWith<ICollectorControllerMode>(mode => mode.Mode == CollectorControllerMode.ETW ? (ICollectorControllerProvider) this.Builder.Build<EtwCollectorControllerProvider>() : (ICollectorControllerProvider) this.Builder.Build<EventPipeCollectorControllerProvider>()).AsSingleton(lifetime);
      Builder.Treat<EtwPresentationCollectorHost>((object) null).AsIs().AsSingleton(lifetime);
      Builder.Treat<EventPipePresentationCollectorHost>((object) null).AsIs().AsSingleton(lifetime);
      // The presentation host follows the same mode rule as the collector provider.
      Builder.Treat<IPresentationCollectorHost>((object) null).AsCreatedWith<ICollectorControllerMode>(mode => mode.Mode == CollectorControllerMode.ETW ? (IPresentationCollectorHost) this.Builder.Build<EtwPresentationCollectorHost>() : (IPresentationCollectorHost) this.Builder.Build<EventPipePresentationCollectorHost>()).AsSingleton(lifetime);
      Builder.Treat<FrontendEtwHostController>((object) null).AsIs().AsSingleton(lifetime);
      // Requests for the external-process facade are redirected to DpaExternalProcess.
      Builder.Treat<IExternalProcessFacade<RdExtBase>>((object) null).As<DpaExternalProcess>((object) null);
      Builder.Treat<DpaExternalProcessStarter>((object) null).AsIs().AsSingleton(lifetime);
      // The scheduler, protocol root, statistics and solution are read from a DpaExternalProcess
      // on first request and then cached as singletons.
      Builder.Treat<DpaBackendProtocolScheduler>((object) null).AsCreatedWith<DpaExternalProcess>(factory => factory.Scheduler).AsSingleton(lifetime);
      Builder.Treat<IDpaProtocolRoot>((object) null).AsCreatedWith<DpaExternalProcess>(factory => factory.DpaRoot).AsSingleton(lifetime);
      Builder.Treat<DpaProtocolStatistics>((object) null).AsCreatedWith<DpaExternalProcess>(factory => factory.ProtocolStatistics).AsSingleton(lifetime);
      Builder.Treat<DpaProtocolSolution>((object) null).AsCreatedWith<DpaExternalProcess>(factory => factory.ProtocolSolution).AsSingleton(lifetime);
      Builder.Treat<ReflectionSerializersFacade>((object) null).AsIs().AsSingleton(lifetime);
      // The configurator runs after all default registrations and before the mode check, so it can
      // supply what the final Build needs.
      configurator.SetupControllerScope(this);
      // Building the mode here also makes sure it can be resolved. FrontendEtwHostController is
      // built at scope creation only in ETW mode; other modes never build it in this constructor.
      if (Builder.Build<ICollectorControllerMode>().Mode != CollectorControllerMode.ETW)
        return;
      Builder.Build<FrontendEtwHostController>();
    }
  }
}
