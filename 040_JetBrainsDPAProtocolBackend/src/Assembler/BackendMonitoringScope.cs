/*
 * Builds the dependency scope for one monitoring solution. It sets up the settings, options
 * export, stack-trace and statistics services, and serves as the processor facade and the factory
 * for per-session scopes. The constructor registers all components and builds four of them
 * eagerly. SessionStarting forwards each session to a singleton MonitoringProcessorFacade. The
 * three factory methods create child scopes whose parent builders combine this scope's Builder
 * with the builder of the data session, the result scope, or both.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using BeatyBit.Armature;
using DPA.Core.Assembler;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.DataSessionScope;
using DPA.Core.Processing;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using DPA.Monitoring;
using DPA.Monitoring.Assembler;
using DPA.Monitoring.Services;
using JetBrains.Annotations;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Protocol.Backend.Monitoring;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend.Assembler
{
  public class BackendMonitoringScope : StandardScope, IProcessorFacade, IMonitoringSessionScopeFactory
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<BackendMonitoringScope>();

    public BackendMonitoringScope(Lifetime lifetime, [NotNull] DpaProtocolSolution solution,
      MonitoringProtocolModel monitoringModel,
      params Builder[] parentBuilders) : base(lifetime, parentBuilders)
    {
      // The solution and protocol model are registered as the given instances, so every component
      // in this scope shares the caller's objects.
      Builder.Treat<DpaProtocolSolution>().AsInstance(solution);
      Builder.Treat<MonitoringProtocolModel>().AsInstance(monitoringModel);
      Builder.Treat<IMonitoringSettingsService>().AsCreated<BackendMonitoringSettingsService>().AsSingleton(lifetime);
      Builder.Treat<IMonitoringSharedSettings>().AsCreated<BackendMonitoringSharedSettings>().AsSingleton(lifetime);
      Builder.Treat<BackendOptionsExporter>().AsIs().AsSingleton(lifetime);
      Builder.Treat<MonitoringProcessorFacade>().AsIs().AsSingleton(lifetime);
      Builder.Treat<CollectStackTraceHandler>().AsIs().AsSingleton(lifetime);
      // Components that need to create session scopes resolve this same object, so their child
      // scopes chain back to this Builder.
      Builder.Treat<IMonitoringSessionScopeFactory>().AsInstance(this);

      // IDpaProtocolRoot is not registered in this scope, so this lambda relies on the parent
      // builders to supply it. The statistics object is read from its MonitoringStatistics value
      // once, when the singleton is first built.
      Builder.Treat<MonitoringProtocolStatistics>().AsCreatedWith<IDpaProtocolRoot>(x => x.MonitoringStatistics.Value)
        .AsSingleton(lifetime);

      Builder.Treat<MonitoringStatisticsProxy>().AsIs().AsSingleton(lifetime);
      Builder.Treat<IMonitoringSolutionStatistics>().AsCreated<MonitoringStatisticsProxy>().AsSingleton(lifetime);
      // These builds run in the constructor, so the settings, shared settings, options exporter
      // and stack-trace handler exist before any session starts.
      Builder.Build<IMonitoringSettingsService>();
      Builder.Build<IMonitoringSharedSettings>();
      Builder.Build<BackendOptionsExporter>();
      Builder.Build<CollectStackTraceHandler>();
    }

    public Task<CollectorParameters> SessionStarting(IProcessorFacade.SessionStartingArgs sessionStartingArgs,
      IDataSession dataSession, ProcessLifetime processLifetime)
    {
      // The facade is a singleton, so the first session creates it and every later call reuses
      // that same instance.
      return Builder.Build<MonitoringProcessorFacade>()
        .SessionStarting(sessionStartingArgs, dataSession, processLifetime);
    }

    MonitoringSessionResultScope IMonitoringSessionScopeFactory.CreateSessionResultScope(
      Lifetime lifetime,
      IProcessorFacade.SessionStartingArgs startingArgs, ProtocolSession protocolSession,
      IMonitoringSessionStatistics sessionStatistics, ProcessLifetime processLifetime,
      IDataSession dataSession)
    {
      // The result scope resolves from this scope and from the data session's builder, so it can
      // see both solution-wide and session-wide components.
      return new MonitoringSessionResultScope(lifetime, startingArgs, protocolSession,
        sessionStatistics, processLifetime, Builder, dataSession.Builder);
    }

    MonitoringSessionRunProcessScope IMonitoringSessionScopeFactory.CreatSessionRunProcessScope(Lifetime lifetime,
      MonitoringSessionResultScope resultScope)
    {
      // Passing resultScope.Builder as a parent means the run scope is created after its result
      // scope and depends on it.
      return new MonitoringSessionRunProcessScope(lifetime, Builder, resultScope.Builder);
    }

    MonitoringSessionRunNetScope IMonitoringSessionScopeFactory.CreatSessionRunNetScope(Lifetime lifetime,
      MonitoringSessionResultScope resultScope, IDataSession dataSession)
    {
      return new MonitoringSessionRunNetScope(lifetime, dataSession, Builder, resultScope.Builder);
    }
  }
}
