/*
 * Builds the dependency container for one data-collection session and exposes its core services
 * through IDataSession. The constructor registers the session id and statistics as instances, a
 * set of storage, event, provider, metadata and call-tree services as singletons bound to the
 * scope lifetime, and priority-tagged schedulers taken from PrioritySchedulers. StartSession
 * resolves the data provider, mirrors its streaming and rundown finish signals into two boolean
 * properties, generates control events and starts processing. AbortProcessingAsync generates
 * control events for the same provider and asks it to stop with an error code. The service
 * properties resolve from the builder on every access.
 */
using System;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Asp;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Impl.Stacktrace;
using DPA.Core.Session.Metadata;
using DPA.Core.Util.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DataFlow;
using JetBrains.DotTrace;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.DataCollector;
using DPA.Core.Assembler;
using JetBrains.Threading;

namespace DPA.Core.DataSessionScope
{
  public class DataSessionScope : StandardScope, IDataSession
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DataSessionScope>();

    public DataSessionScope(Lifetime lifetime, MediatorSessionId mediatorSessionId,
      ISessionStatistics sessionStatistics,
      params Builder[] parentBuilders) : base(lifetime, parentBuilders)
    {
      MediatorSessionId = mediatorSessionId;
      SessionStatistics = sessionStatistics;

      // register session id
      Builder.Treat<MediatorSessionId>().AsInstance(mediatorSessionId);
      Builder.Treat<ISessionStatistics>().AsInstance(sessionStatistics);

      Builder.Treat<IStreamingStorage>().AsCreated<StreamingStorage>().AsSingleton(lifetime);
      Builder.Treat<IStreamingSections>().AsCreated<StreamingSections>().AsSingleton(lifetime);
      Builder.Treat<IClrEvents>().AsCreated<ClrEvents>().AsSingleton(lifetime);

      Builder.Treat<ControlEvents>().AsIs().AsSingleton(lifetime);
      // IControlEvents resolves to the same ControlEvents singleton as the concrete type, so
      // ControlEvents and ControlEventsController return one object.
      Builder.Treat<IControlEvents>().As<ControlEvents>();

      // IClrDataProvider maps onto the ClrDataProvider singleton, so StartSession (through the
      // interface) and AbortProcessingAsync (through the concrete type) act on one instance.
      Builder.Treat<IClrDataProvider>().As<ClrDataProvider>();
      // The two named inject points receive the schedulers registered under the high- and
      // low-priority tokens in RegisterSchedulers.
      Builder
        .Treat<ClrDataProvider>()
        .AsIs()
        .UsingArguments(
          // assigning task schedulers for session start initialization and stacktrace resolving
          ForParameter.WithInjectPoint("SessionStartScheduler").UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken),
          ForParameter.WithInjectPoint("DataProcessingScheduler").UseTag(SchedulerPriorityTokens.SchedulerLowPriorityToken))
        .AsSingleton(lifetime);
      Builder.Treat<EventsCounter>().AsIs().AsSingleton(lifetime);

      // Untagged ITaskScheduler requests get the low-priority scheduler; components that ask by
      // token get the tagged registrations from RegisterSchedulers instead.
      Builder
        .Treat<ITaskScheduler>()
        .AsCreatedWith<PrioritySchedulers>(
          ps => ps
            .Low); // hard-coded connection between session and low-priority scheduler

      // Any component that takes an Action<Exception> callback gets one that logs the exception as
      // a warning.
      Builder.Treat<Action<Exception>>().AsInstance(ex => ourLogger.Warn(ex));

      // session modules
      Builder.Treat<ISessionModules>().AsCreated<SessionModules>().AsSingleton(lifetime);

      // session methods
      Builder.Treat<ISessionMethods>().AsCreated<SessionMethods>().AsSingleton(lifetime);

      // session stacktraces resolvers
      Builder.Treat<IStackframeResolver>().AsCreated<StackframeResolver>().AsSingleton(lifetime);

      Builder.Treat<ICallTree>().AsCreated<CallTree>().AsSingleton(lifetime);

      Builder.Treat<ISessionMetadata>().AsCreated<SessionMetadata>().AsSingleton(lifetime);

      // Factory for stream processors: each call creates a new StreamingProcessingScope over the
      // given lifetime and CLR events, with this scope's builder as parent, and builds Processors
      // from it.
      Builder.Treat<Func<Lifetime, IClrEvents, Processors>>().AsInstance(
        (streamingProcessingLifetime, clrEvents) => new StreamingProcessingScope(streamingProcessingLifetime, clrEvents, Builder).Build<Processors>());

      // Metadata
      Builder.Treat<IHotspotsMetadata>().As<HotspotsMetadata>();
      Builder.Treat<HotspotsMetadata>().AsIs().AsSingleton(lifetime);

      Builder.Treat<CallstackStatistics>().AsIs().AsSingleton(lifetime);
      
      RegisterSchedulers();
      Builder.Treat<IDataEventsProvider>().AsCreated<DataEventsProvider>().AsSingleton(lifetime);

      // ExecutingCommandCache
      Builder.Treat<IExecutingCommandCache>().AsCreated<ExecutingCommandCache>().AsSingleton(lifetime);

      // Asp.net data collection
      Builder.Treat<ExecutingMap>().AsIs().AsSingleton(lifetime);
    }

    /// <summary>
    /// Registers one scheduler per priority token (low, high, urgent), each read from the
    /// PrioritySchedulers instance.
    /// </summary>
    private void RegisterSchedulers()
    {
      Builder
        .Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerLowPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(
          schedulers => schedulers.Low);

      Builder
        .Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerHighPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(
          schedulers => schedulers.High);

      Builder
        .Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerUrgentPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(
          schedulers => schedulers.Urgent);
    }

    #region IDataSession implementation
    Builder IDataSession.Builder => Builder;

    public ICallTree CallTree => Builder.Build<ICallTree>();

    public ISessionMetadata SessionMetadata => Builder.Build<ISessionMetadata>();

    public MediatorSessionId MediatorSessionId { get; }
    public ISessionStatistics SessionStatistics { get; }
    public IStreamingStorage StreamingStorage => Builder.Build<IStreamingStorage>();
    public IClrEvents ClrEvents => Builder.Build<IClrEvents>();
    public IControlEvents ControlEvents => Builder.Build<IControlEvents>();
    public ControlEvents ControlEventsController => Builder.Build<ControlEvents>();

    ///<summary>Session ended its work</summary>
    public IReadonlyProperty<bool> SessionFinished => mySessionFinished;

    /// <summary>
    /// Starts false and becomes true from the provider's StreamingFinished signal in StartSession;
    /// no shown code resets it.
    /// </summary>
    private readonly ViewableProperty<bool> mySessionFinished = new ViewableProperty<bool>(false);

    ///<summary>Rundown collection is ended</summary>
    public IReadonlyProperty<bool> RundownFinished => myRundownFinished;

    /// <summary>
    /// Starts false and becomes true from the provider's RundownFinished signal, on the same terms
    /// as mySessionFinished.
    /// </summary>
    private readonly ViewableProperty<bool> myRundownFinished = new ViewableProperty<bool>(false);

    public void StartSession()
    {
      // start session
      ClrEventsEx.Log(ClrEvents, Builder.Build<Lifetime>(), $"SessionID_{MediatorSessionId}");

      var clrDataProvider = Builder.Build<IClrDataProvider>();
      // Both subscriptions are attached before StartProcessing, so the flags are wired up before
      // any data is processed; they live for the scope lifetime.
      clrDataProvider.StreamingFinished.Advise(Builder.Build<Lifetime>(), _ => mySessionFinished.Value = true);
      clrDataProvider.RundownFinished.Advise(Builder.Build<Lifetime>(), _ => myRundownFinished.Value = true);

      DPA.Core.ControllerScope.ControlEventsEx.GenerateControlEvents(
        clrDataProvider,
        MediatorSessionId,
        Builder.Build<ControlEvents>(),
        Builder.Build<SequentialScheduler>(),
        Builder.Build<Lifetime>());

      clrDataProvider.StartProcessing();
    }

    public void AbortProcessingAsync(CollectorSessionStopReason errorCode)
    {
      // Resolves the concrete type, which is the same singleton that StartSession used through
      // IClrDataProvider.
      var clrDataProvider = Builder.Build<ClrDataProvider>();
      DPA.Core.ControllerScope.ControlEventsEx.GenerateControlEvents(
        clrDataProvider,
        MediatorSessionId,
        Builder.Build<ControlEvents>(),
        Builder.Build<SequentialScheduler>(),
        Builder.Build<Lifetime>());
      clrDataProvider.AbortProcessingAsync(errorCode);
    }

    #endregion
  }
}
