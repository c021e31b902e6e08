/*
 * Builds the solution-wide dependency scope and owns the processing and presentation scopes
 * created beneath it. The constructor registers storage, ID generation, logging, statistics and
 * three priority schedulers, then passes the scope to the configurator for further setup.
 * Processing scopes are created on demand, one per build configuration identity, cached for the
 * solution's lifetime and run on the main thread. Presentation scopes are created asynchronously
 * on top of the matching processing scope. SessionStarting routes a new session to the processing
 * scope already cached for its build configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.ReSharper.Resources.Shell;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.Storage.Impl.Cleaner;
using DPA.Core.Util;
using DPA.Core.Session;
using DPA.Core.Util.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Application.Threading;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using BeatyBit.Armature;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Util.Special;

namespace DPA.Core.Assembler
{
  public sealed class SolutionScope : ScopeWithIssueTypeSubScopes, ISolutionScope, IProcessingScopeContainer,
    IPresentationScopeFactory, IProcessorFacade
  {
    /// <summary>
    /// Receives each new solution, processing and presentation scope so that it can add further
    /// registrations.
    /// </summary>
    private readonly IDpaScopeConfigurator myConfigurator;
    /// <summary>
    /// Parent of every processing and presentation scope lifetime. It is defined from the
    /// constructor's lifetime argument, not from this scope's own nested lifetime.
    /// </summary>
    private readonly Lifetime myChildScopesLifetime;
    /// <summary>
    /// Cache of processing scopes keyed by build configuration identity; entries are only ever
    /// added, never removed.
    /// </summary>
    private readonly Dictionary<BuildConfigurationId, ProcessingScope> myBuildConfigurationIdToCachedScopeMap =
      new Dictionary<BuildConfigurationId, ProcessingScope>();

    private static readonly ILogger ourLogger = Logger.GetLogger<SolutionScope>();

    public SolutionScope(Lifetime lifetime, MainThreadLifetime mainThreadLifetime, IDpaScopeConfigurator configurator,
      params Builder[] parentBuilders)
      : base(Lifetime.Define(lifetime, "SolutionScope").Lifetime, parentBuilders)
    {
      myConfigurator = configurator;
      myChildScopesLifetime = Lifetime.Define(lifetime, "SolutionScope.myChildScopesLifetime").Lifetime;
      // Rebinds lifetime to the Lifetime resolved from this scope's builder, which the singleton
      // registrations below and the configurator then use.
      lifetime = Builder.Build<Lifetime>();

      Builder.Treat<MainThreadLifetime>().AsInstance(mainThreadLifetime);
      Builder.Treat<IScopeRunner>().AsCreated<DelayedScopeRunner>().AsSingleton(lifetime);
      Builder.Treat<IProcessingStatisticsCollector>().AsCreated<ProcessingStatisticsCollector>().AsSingleton(lifetime);
      RegisterSchedulers(lifetime);

      Builder.Treat<IProcessingScopeContainer>().AsInstance(this);
      Builder.Treat<IPresentationScopeFactory>().AsInstance(this);

      Builder.Treat<IStorage>().AsCreated<DPA.Core.Storage.Impl.Storage>().AsSingleton(lifetime);
      // Not a singleton itself, but each build returns the IStorage singleton, so both interfaces
      // resolve to the same storage object.
      Builder.Treat<IStorageScope>().AsCreatedWith(() => Builder.Build<IStorage>());
      Builder.Treat<IIdGenerator>().AsCreated<IdGenerator>().AsSingleton(lifetime);
      Builder.Treat<IStringStorage>().AsCreated<StringStorage>().AsSingleton(lifetime);
      Builder.Treat<IStorageCleanerConstants>().AsCreated<StorageCleanerConstants>().AsSingleton(lifetime);
      Builder.Treat<IProcessesStorage>().AsCreated<ProcessesStorage>().AsSingleton(lifetime);
      Builder.Treat<ILogsCollector>().AsCreated<DefaultLogsCollector>().AsSingleton(lifetime);

      Builder.Treat<IReadonlyCollectionEvents<BuildConfigurationInfo>>();
      Builder.Treat<IAsyncDataControllerGroup>().AsInstance(DataProviders.CreateAsyncGroup());

      Builder.Treat<PdbFileNameToSolutionFile>().AsIs().AsSingleton(lifetime);

      myConfigurator.SetupSolutionScope(this, lifetime);
    }

    /// <summary>
    /// Registers three ITaskScheduler bindings distinguished by priority token, each taking the
    /// matching property of a PrioritySchedulers instance built from the scope.
    /// </summary>
    private void RegisterSchedulers(Lifetime lifetime)
    {
      Builder.Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerLowPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(schedulers => schedulers.Low);

      Builder.Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerHighPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(schedulers => schedulers.High);

      Builder.Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerUrgentPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(schedulers => schedulers.Urgent);
    }

    private void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
    {
      myConfigurator.SetupProcessingScope(scope, lifetime);
    }

    private void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
    {
      myConfigurator.SetupPresentationScope(scope, lifetime);
    }

    /// <summary>
    /// Returns the cached scope when one exists for the configuration's identity. Otherwise it
    /// creates a scope with its own lifetime under myChildScopesLifetime, lets the configurator set
    /// it up, caches it and then runs it on the main thread.
    /// </summary>
    public async Task<ProcessingScope> GetOrCreateProcessingScopeImpl(BuildConfigurationInfo buildConfigurationInfo)
    {
      // Don't create a new processing scope for existing build configuration
      ProcessingScope processingScope;
      if (myBuildConfigurationIdToCachedScopeMap.TryGetValue(buildConfigurationInfo.Identity, out processingScope))
      {
        return processingScope;
      }
      var processingScopeLifetimeDefinition =
        Lifetime.Define(myChildScopesLifetime, $"{nameof(ProcessingScope)} {buildConfigurationInfo.Name}");
      var processingScopeLifetime = processingScopeLifetimeDefinition.Lifetime;
      processingScope = new ProcessingScope(processingScopeLifetime, Builder, buildConfigurationInfo);
      SetupProcessingScope(processingScope, processingScopeLifetime);
      // The scope can be destroyed only when the lifetime of SolutionScope is terminated
      // so we don't need a lifetime bracket for the dictionary
      myBuildConfigurationIdToCachedScopeMap.Add(buildConfigurationInfo.Identity, processingScope);

      // The scope is cached before this await, so a concurrent call for the same identity returns
      // it, possibly before Run has been called.
      await ShellLifetimes.StartMainUnguarded(processingScopeLifetime, () =>
      {
        // TryExecute skips Run if the scope's lifetime ended before the main-thread action
        // started.
        processingScopeLifetime.TryExecute(() =>
        {
          // Run the processing scope
          processingScope.Run();
        });
      });

      return processingScope;
    }

    /// <summary>
    /// Both overloads only read the cache and never create a scope, so a configuration without a
    /// created processing scope yields null.
    /// </summary>
    public bool TryGetProcessingScope(BuildConfigurationInfo buildConfigurationInfo, out IProcessingScope processingScope)
    {
      var cachedProcessingScope = myBuildConfigurationIdToCachedScopeMap.GetValueOrDefault(buildConfigurationInfo.Identity);
      processingScope = cachedProcessingScope;
      return processingScope != null;
    }

    public IProcessingScope TryGetProcessingScope(BuildConfigurationInfo buildConfigurationInfo)
    {
      return myBuildConfigurationIdToCachedScopeMap.GetValueOrDefault(buildConfigurationInfo.Identity);
    }

    public void CreatePresentationScope(Lifetime lifetime,
      MainThreadLifetime mainThreadLifetime, BuildConfigurationInfo buildConfigurationInfo)
    {
      // The presentation lifetime ends as soon as either the caller's lifetime or
      // myChildScopesLifetime ends.
      var presentationScopeLifetime = GeneralUtil.With(
        Lifetime.Define(lifetime.Intersect(myChildScopesLifetime), "PresentationScope").Lifetime,
        lt => lt.Id = "PresentationScope&myChildScopesLifetime");
      var locks = Builder.Build<IShellLocks>();
      // The method returns before the processing scope is obtained; the local async function
      // builds the presentation scope later.
      TaskEx.NoAwait(CreatePresentationScopeAsync());
      return;

      async Task CreatePresentationScopeAsync()
      {
        var processingScope = await GetOrCreateProcessingScopeImpl(buildConfigurationInfo);
        if (processingScope != null)
        {
          // The presentation scope is constructed under a main-thread read lock, only after the
          // processing scope has been obtained.
          await locks.StartMainRead(presentationScopeLifetime, OnMainThreadRead);

          void OnMainThreadRead()
          {
            // Under read access we need to check if presentationScopeLifetime is terminated
            presentationScopeLifetime.TryExecute(() =>
            {
              // Setup is given the presentation scope lifetime.
              var presentationComponents = new PresentationScope(presentationScopeLifetime, mainThreadLifetime, processingScope);

              SetupPresentationScope(presentationComponents, presentationScopeLifetime);
              ourLogger.Verbose("Run presentation scope");
            });
          }
        }
      }
    }

    public void Run()
    {
      Builder.Build<IScopeRunner>().Run();
    }

    public Task<CollectorParameters> SessionStarting(IProcessorFacade.SessionStartingArgs sessionStartingArgs,
      IDataSession dataSession, ProcessLifetime processLifetime)
    {
      // Sessions are routed only to an existing processing scope. When none exists, the session is
      // recorded as filtered with ProcessingScopeFailure, and a completed task carrying default
      // CollectorParameters is returned.
      if (!TryGetProcessingScope(sessionStartingArgs.BuildConfigurationInfo, out var processingScope))
      {
        dataSession.SessionStatistics.DpaProcessFiltered(DpaFilterReason.ProcessingScopeFailure);
        return Task.FromResult<CollectorParameters>(default);
      }

      return processingScope.SessionStarting(sessionStartingArgs, dataSession, processLifetime);
    }
  }
}
