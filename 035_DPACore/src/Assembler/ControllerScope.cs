/*
 * Registers the controller-level services into this scope's Builder, layered over the parent
 * builders passed to the base scope. Most services are singletons bound to the scope's lifetime.
 * The host controller and the collector controller provider are chosen at first resolution by the
 * ICollectorControllerMode. A factory delegate opens a separate DataSessionScope for each data
 * session. The configurator runs last, after every default registration.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Etw;
using DPA.Core.DataCollector.EventPipe;
using DPA.Core.DataSessionScope;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Util.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util.Concurrency.Threading;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using static JetBrains.Common.ArmatureExtension.ArmatureExtension;
using Impl = DPA.Core.Processing.Impl;
using SolutionComponents = DPA.Core.SolutionComponents;

namespace DPA.Core.Assembler;

public class ControllerScope : StandardScope
{
    public ControllerScope(Lifetime lifetime, SequentialScheduler scheduler, IControllerScopeConfigurator configurator, params Builder[] parentBuilders) : base(lifetime, parentBuilders)
    {
        // The argument is replaced by the Lifetime resolved from Builder, so every AsSingleton
        // below and the configurator use that one.
        lifetime = Builder.Build<Lifetime>();

        Builder.Treat<SequentialScheduler>().AsInstance(scheduler);
        Builder.Treat<ITaskScheduler>().AsCreatedWith((SolutionComponents.DPA.PrioritySchedulers ps) => ps.Low);

        Builder.Treat<IEtwHostStatus>().AsCreated<EtwHostStatus>().AsSingleton(lifetime);

        Builder.Treat<IEtwHostController>().AsCreated<EtwHostController>().AsSingleton(lifetime);
        
        Builder.Treat<EventPipeHostController>().AsIs().AsSingleton(lifetime);
        // Any mode other than ETW falls through to EventPipe; since both are singletons, the
        // choice is made once per scope.
        Builder.Treat<IHostController>().AsCreatedWith((ICollectorControllerMode mode) => mode.Mode == CollectorControllerMode.ETW ? Builder.Build<IEtwHostController>() : Builder.Build<EventPipeHostController>()).AsSingleton(lifetime);
        Builder.Treat<ICollectorControllerProvider>().AsCreatedWith((ICollectorControllerMode mode) => mode.Mode == CollectorControllerMode.ETW ? Builder.Build<EtwCollectorControllerProvider>() : Builder.Build<EventPipeCollectorControllerProvider>()).AsSingleton(lifetime);
        Builder.Treat<EtwCollectorControllerProvider>().AsIs();
        Builder.Treat<EventPipeCollectorControllerProvider>().AsIs();

        Builder.Treat<MediatorSessionIdGenerator>().AsIs().AsSingleton(lifetime);

        Builder.Treat<ISessionSignals>().AsCreated<Impl.SessionSignals>().AsSingleton(lifetime);

        Builder.Treat<IProcessesDataProvider>().AsCreated<Impl.ProcessTree.ProcessesDataProvider>().AsSingleton(lifetime);

        Builder.Treat<IChildProcessesMonitor>().AsCreated<Impl.ProcessTree.ChildProcessesMonitor>().AsSingleton(lifetime);

        // Each call builds a new DataSessionScope with the caller's lifetime and this Builder as
        // its parent, so per-session registrations stay in that child scope.
        Builder.Treat<Func<MediatorSessionId, ISessionStatistics, Lifetime, IDataSession>>().AsInstance((mediatorSessionId, sessionStatistics, dataSessionScopeLifetime) => new DataSessionScope.DataSessionScope(dataSessionScopeLifetime, mediatorSessionId, sessionStatistics, Builder));

        configurator.SetupControllerScope(this, lifetime);
    }
}
