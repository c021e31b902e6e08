/*
 * Registers, on a processing scope's dependency builder, the singletons for its frontend and
 * backend parts, and puts per-issue-type services into each issue type's own scope builder. Every
 * singleton is tied to the given Lifetime. Both scope-level register methods end by adding
 * issue-type service locators and passing issue-specific work to IssueTypeScopesRegistrations.
 * InitBackend must run after the backend registration. It builds the core services, then schedules
 * a job on the high-priority scheduler that loads actual issues and cleans storage. As its last
 * step, the job switches the shared processing state from Processing to Ready.
 */
using BeatyBit.Armature;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ActualIssuesService;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Processing.Impl.SuspicionMatcherService.Matchers;
using DPA.Core.Session;
using DPA.Core.Session.Impl.Inspections;
using DPA.Core.Settings;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl;
using DPA.Core.Storage.Impl.Cleaner;
using DPA.Core.Util.Tasks;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Assembler {
  /// <summary>
  /// Creates build scopes based on BeatyBit.Armature
  /// http://beatybit.github.io/armature/manual/
  /// 
  /// </summary>
  public static class SolutionScopeBuilder {
    public static void RegisterFrontendProcessingScopeComponents(this ProcessingScope processingScope, 
      Lifetime lifetime) {
      var builder = processingScope.Builder;
      // Interfaces are mapped to an implementation through AsCreated, while concrete types
      // registered AsIs are built as themselves; every entry is a singleton bound to the lifetime.
      builder.Treat<IIssueSuppressor>().AsCreated<IssueSuppressor>().AsSingleton(lifetime);
      builder.Treat<MethodNavigationInfoCache>().AsIs().AsSingleton(lifetime);
      builder.Treat<MethodDeclarationsCache>().AsIs().AsSingleton(lifetime);
      // The ITaskScheduler constructor argument is resolved with the high-priority tag, so this
      // service gets the high-priority scheduler and not the untagged one.
      builder.Treat<ICodebaseFilterService>().AsCreated<CodebaseFilterService>().UsingArguments(ForParameter
        .OfType<ITaskScheduler>().UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);
      builder.Treat<IHighlightingSettingsService>().AsCreated<HighlightingSettingsService>().AsSingleton(lifetime);
      builder.Treat<FrameAggregator>().AsIs().AsSingleton(lifetime);
      builder.Treat<HighlightingTooltipProvider>().AsIs().AsSingleton(lifetime);
      builder.Treat<SuppressActionsGenerator>().AsIs().AsSingleton(lifetime);
      builder.Treat<ModifiedRangeStorage>().AsIs().AsSingleton(lifetime);
      builder.Treat<FilterByStackFrame>().AsIs().AsSingleton(lifetime);
      builder.Treat<ScopeProcessingState>().AsIs().AsSingleton(lifetime);

      // The per-issue-type implementations of these two interfaces are registered by the
      // RegisterIssueTypeServices overload below, in each issue type's own scope builder.
      processingScope.RegisterIssueTypeServiceLocator<IIssueTooltipProvider>(lifetime);
      processingScope.RegisterIssueTypeServiceLocator<IIssueTypeSuppressor>(lifetime);

      IssueTypeScopesRegistrations.RegisterFrontendProcessingScopeIssueComponents(processingScope, lifetime);
    }

    /// <summary>
    /// Registers into one issue type's scope builder rather than the shared one, so each issue type
    /// can supply its own tooltip provider and suppressor under the same interfaces.
    /// </summary>
    public static void RegisterIssueTypeServices<TIssueTooltipProvider, TIssueSuppressor>(this ProcessingScope processingScope,
      Lifetime lifetime, IssueType issueType) {
      var builder = processingScope.GetIssueTypeScopeBuilder(issueType).Builder;
      builder.Treat<IIssueTooltipProvider>().AsCreated<TIssueTooltipProvider>().AsSingleton(lifetime);
      builder.Treat<IIssueTypeSuppressor>().AsCreated<TIssueSuppressor>().AsSingleton(lifetime);
    }

    public static void RegisterBackendProcessingScopeComponents(this ProcessingScope processingScope, 
      Lifetime lifetime, string moniker = null) {
      var builder = processingScope.Builder;

      builder.Treat<IMetadataStorage>().AsCreated<MetadataStorage>().AsSingleton(lifetime);
      builder.Treat<IMetadataCache>().AsCreated<MetadataCache>().AsSingleton(lifetime);
      builder.Treat<ISuspicionStorage>().AsCreated<SuspicionStorage>().AsSingleton(lifetime);
      builder.Treat<ISuspicionCache>().AsCreated<SuspicionCache>().AsSingleton(lifetime);
      builder.Treat<IIssueStorage>().AsCreated<IssueStorage>().AsSingleton(lifetime);

      builder.Treat<IssuePersistenceHelper>().AsIs().AsSingleton(lifetime);
      builder.Treat<IStorageStatistics>().AsCreated<StorageStatistics>().AsSingleton(lifetime);
      builder.Treat<IOutdaterArchiveStorage>().AsCreated<OutdaterArchiveStorage>().AsSingleton(lifetime);
      // The storage scope is not constructed directly: IStorage and BuildConfigurationInfo are
      // resolved from the builder, and the storage hands back the scope for that build
      // configuration, kept as a singleton.
      builder.Treat<IStorageScope>()
        .AsCreatedWith<IStorage, BuildConfigurationInfo>((IStorage storage, BuildConfigurationInfo info) =>
          storage.GetBuildConfigurationStorageScope(info)).AsSingleton(lifetime);

      // A single controller that starts in Processing; InitBackend sets it to Ready once
      // initialization is done.
      builder.Treat<IAsyncDataController<ProcessingState>>()
        .AsInstance(DataProviders.CreateAsync(ProcessingState.Processing));
      // The service is registered once as a singleton, and both interfaces below redirect to it,
      // so ISuspicionMatcherService and ISuspicionPrefilter resolve to that same instance.
      builder.Treat<SuspicionMatcherService>().AsIs().AsSingleton(lifetime);
      builder.Treat<ISuspicionMatcherService>().As<SuspicionMatcherService>();
      builder.Treat<ISuspicionPrefilter>().As<SuspicionMatcherService>();
      builder.Treat<IEnabledInspectionsService>().AsCreated<EnabledInspectionsService>().UsingArguments(ForParameter
        .OfType<ITaskScheduler>().UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);
      builder.Treat<IActualIssuesOverThreshold>().AsCreated<ActualIssuesOverThreshold>().UsingArguments(ForParameter
        .OfType<ITaskScheduler>().UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);
      builder.Treat<IIssuesFilterService>().AsCreated<IssuesFilterService>().UsingArguments(ForParameter
        .OfType<ITaskScheduler>().UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);
      builder.Treat<IActualIssuesService>().AsCreated<ActualIssuesService>().AsSingleton(lifetime);
      builder.Treat<IProcessFilterService>().AsCreated<ProcessFilterService>().AsSingleton(lifetime);
      builder.Treat<IReadyIssuesProvider>().AsCreated<ReadyIssuesProvider>().UsingArguments(ForParameter
        .OfType<ITaskScheduler>().UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);
      builder.Treat<IStorageCleaner>().AsCreated<StorageCleaner>().AsSingleton(lifetime);

      // Same pattern: both threshold interfaces resolve to the one RelevanceThreshold singleton
      // registered just after them.
      builder.Treat<IInspectingRelevanceThreshold>().As<RelevanceThreshold>();
      builder.Treat<IPresentingRelevanceThreshold>().As<RelevanceThreshold>();
      builder.Treat<RelevanceThreshold>().AsIs().AsSingleton(lifetime);

      // The factory captures this builder and hands it to every SessionScope it creates, together
      // with the lifetime l given for that call rather than the processing-scope lifetime.
      builder.Treat<ProcessingScope.SessionScopeFactory>().AsInstance(
        (processInfo, enabledInspections, sessionStatistics, dataSession, l) =>
        new SessionScope(l, builder, processInfo, enabledInspections, sessionStatistics, dataSession));
      builder.Treat<ICollectorParametersService>().AsCreated<CollectorParametersService>().AsSingleton(lifetime);

      // The facade and events interfaces share the single ActiveSessions instance.
      builder.Treat<IActiveSessionsFacade>().As<ActiveSessions>();
      builder.Treat<IActiveSessionsEvents>().As<ActiveSessions>();
      builder.Treat<ActiveSessions>().AsCreated<ActiveSessions>().AsSingleton(lifetime);
      builder.Treat<ICompletionSource>().AsCreated<CompletionSource>().AsSingleton(lifetime);
      builder.Treat<StatisticsCollector>().AsIs().AsSingleton(lifetime);

      processingScope.RegisterIssueTypeServiceLocator<IIssuePersistenceHelper>(lifetime);
      processingScope.RegisterIssueTypeServiceLocator<ISuspicionMatcher>(lifetime);

      IssueTypeScopesRegistrations.RegisterBackendProcessingScopeIssueComponents(processingScope, lifetime);
    }

    /// <summary>
    /// For one issue type, this registers payload and occurrence storage over the DAL payload
    /// structs, the typed persistence helper, and a suspicion matcher over the payload types.
    /// </summary>
    public static void RegisterIssueTypeServices<TIssuePayload, TOccurrencePayload, TIssuePersistenceHelper, TDalIssuePayload, TDalOccurrencePayload>(this ProcessingScope processingScope,
      Lifetime lifetime, IssueType issueType)
      where TIssuePayload : IIssuePayload<TIssuePayload> where TOccurrencePayload : IOccurrencePayload
      where TDalIssuePayload : unmanaged
      where TDalOccurrencePayload : unmanaged, IDalOccurrencePayload {
      var builder = processingScope.GetIssueTypeScopeBuilder(issueType).Builder;
      builder.Treat<IIssuePayloadStorage<TDalIssuePayload>>()
        .AsCreated<IssuePayloadStorage<TDalIssuePayload>>().AsSingleton(lifetime);
      builder.Treat<IOccurrenceStorage<DalOccurrence<TDalOccurrencePayload>>>()
        .AsCreated<OccurrenceStorage<TDalOccurrencePayload>>().AsSingleton(lifetime);
      builder.Treat<IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload>>()
        .AsCreated<TIssuePersistenceHelper>().AsSingleton(lifetime);
      // A lookup through the non-generic interface returns the same typed helper singleton.
      builder.Treat<IIssuePersistenceHelper>().As<IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload>>();
      builder.Treat<ISuspicionMatcher>().AsCreated<SuspicionMatcher<TIssuePayload, TOccurrencePayload>>().AsSingleton(lifetime);
    }

    /// <summary>
    /// Resolving these services here creates them eagerly; the ISuspicionMatcherService result is
    /// discarded, so it is built only for its construction.
    /// </summary>
    public static void InitBackend(this ProcessingScope processingScope, string moniker = null) {
      var builder = processingScope.Builder;
      var actualIssuesService = builder.Build<IActualIssuesService>();
      builder.Build<ISuspicionMatcherService>();
      var cleaner = builder.Build<IStorageCleaner>();
      var storageStatistics = builder.Build<IStorageStatistics>();
      var statisticsCollector = builder.Build<StatisticsCollector>();

      var parentLifetime = builder.Build<Lifetime>();
      var activeSessions = builder.Build<IActiveSessionsFacade>();
      // Each time the active subscription count reaches zero, the storage statistics are logged.
      activeSessions.ActiveSubscriptionsCount.Advise(parentLifetime, count =>
      {
        if (count == 0) {
          storageStatistics.LogStatistics();
        }
      });

      var scheduler = builder.UsingTag(SchedulerPriorityTokens.SchedulerHighPriorityToken).Build<ITaskScheduler>();
      // The scheduled job runs under this named async lifetime, which is derived from the scope's
      // lifetime.
      var asyncLifetime = new AsyncLifetime(parentLifetime, "Build configuration scope initialization");
      var state = builder.Build<IAsyncDataController<ProcessingState>>();
      var logger = builder.Build<ILogger>();

      // Statistics are logged before and after loading and cleanup, so their effect shows in the
      // log. Loading comes before cleanup, and both use the job's cancellation token. If either
      // step throws, the state stays Processing.
      scheduler.Schedule(asyncLifetime, token => {
        // TryExecute starts collecting only while the parent lifetime is still alive.
        parentLifetime.TryExecute(statisticsCollector.StartCollecting);
        storageStatistics.LogStatistics();

        logger.Verbose("LoadActualIssues");
        actualIssuesService.LoadActualIssues(token);

        logger.Verbose("Cleanup");
        cleaner.Clean(token);
        logger.Verbose("Cleanup finished");

        storageStatistics.LogStatistics();


        logger.Verbose("Initialization finished");
        // Set last, so anyone observing the state sees Ready only after loading and cleanup have
        // both finished.
        state.Value = ProcessingState.Ready;
      });
  }
  }
}
