/*
 * Hosts the processing-level dependency builder and turns each incoming data session into a
 * session scope. SessionStarting declines monitoring-only, duplicate and process-filtered sessions
 * by returning default. Otherwise it gets collector parameters and the enabled inspections from
 * ICollectorParametersService, creates the session through the registered SessionScopeFactory
 * under its own child lifetime, and adds it to the active-session set on the main thread. When the
 * session reports it has finished, a queued action terminates its lifetime and removes it from
 * that set. Run starts the registered IScopeRunner.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Assembler
{
  public sealed class ProcessingScope : ScopeWithIssueTypeSubScopes, IProcessingScope, IProcessorFacade
  {
    public delegate ISession SessionScopeFactory(ProcessInfo processInfo,
                                                 ICollection<IssueType> enabledInspections,
                                                 ISessionStatistics statistics,
                                                 IDataSession dataSession,
                                                 Lifetime lifetime);

    private static readonly ILogger ourLogger = Logger.GetLogger<ProcessingScope>();

    /// <summary>
    /// Parent of every per-session lifetime; it is nested in the scope lifetime, so ending the
    /// scope terminates all sessions still open.
    /// </summary>
    private readonly Lifetime mySessionScopesLifetime;


    public ProcessingScope(
      Lifetime lifetime,
      [NotNull] Builder parentBuilder,
      BuildConfigurationInfo buildConfigurationInfo)
      : base(lifetime, parentBuilder)
    {
      mySessionScopesLifetime =
        Lifetime.Define(lifetime, $"Session scopes").Lifetime;

      // The logger is named after the runtime type and kept as a single instance for the scope
      // lifetime.
      Builder.Treat<ILogger>()
        .AsCreatedWith(() => Logger.GetLogger(GetType()))
        .AsSingleton(lifetime);

      Builder.Treat<IScopeRunner>()
        .AsCreated<DelayedScopeRunner>().AsSingleton(lifetime);

      Builder.Treat<BuildConfigurationInfo>().AsInstance(buildConfigurationInfo);
    }


    public void Run()
    {
      Builder.Build<IScopeRunner>().Run();
    }


    public BuildConfigurationInfo Info => Builder.Build<BuildConfigurationInfo>();


    public async Task<CollectorParameters> SessionStarting(
      IProcessorFacade.SessionStartingArgs sessionStartingArgs,
      IDataSession dataSession,
      ProcessLifetime processLifetime)
    {
      MediatorSessionId sessionId = dataSession.MediatorSessionId;

      // A declined session returns default(CollectorParameters). Monitoring-only and
      // process-filter rejections are recorded in session statistics; duplicates are not.
      if (sessionStartingArgs.MonitoringOnly)
      {
        ourLogger.Verbose($"{nameof(SessionStarting)} {nameof(sessionStartingArgs.MonitoringOnly)} session  {sessionId} declined");
        dataSession.SessionStatistics.DpaProcessFiltered(DpaFilterReason.MonitoringOnly);
        return default;
      }

      if (sessionStartingArgs.IsDuplicate)
      {
        ourLogger.Verbose($"{nameof(SessionStarting)} {nameof(sessionStartingArgs.IsDuplicate)} session  {sessionId} declined");
        return default;
      }

      IProcessFilterService processFilterService = Builder.Build<IProcessFilterService>();
      var exePath = FileSystemPath.TryParse(sessionStartingArgs.ProcessInfo.ExePath);

      // The filter sees only the file name of the executable path, not its directory.
      if (!processFilterService.PassFilter(exePath.Name))
      {
        ourLogger.Verbose($"{nameof(SessionStarting)} {sessionStartingArgs.ProcessInfo.ExePath} session: {sessionId} filtered out");
        dataSession.SessionStatistics.DpaProcessFiltered(DpaFilterReason.ProcessFilter);
        return default;
      }

      var shellLocks = Builder.Build<IShellLocks>();
      var scopeLifetime = Builder.Build<Lifetime>();

      CollectorParameters collectorParams = Builder.Build<ICollectorParametersService>().GetCollectorParameters(
        sessionStartingArgs.UnderDebug,
        false,
        out ICollection<IssueType> enabledInspections);

      // Each session gets its own lifetime under mySessionScopesLifetime, ended by the finished
      // handler or when the scope lifetime ends.
      LifetimeDefinition sessionScopeLifetimeDefinition = Lifetime.Define(
        mySessionScopesLifetime, $"DpaSessionLifetime");

      ISession session = Builder
        .Build<SessionScopeFactory>()
        .Invoke(
          sessionStartingArgs.ProcessInfo,
          enabledInspections,
          dataSession.SessionStatistics,
          dataSession,
          sessionScopeLifetimeDefinition.Lifetime);

      var activeSessionsEvents = Builder.Build<IActiveSessionsEvents>();

      // Adding to the active-session set runs on the main thread and is awaited, so the session is
      // in the set before the finished handler is attached.
      await shellLocks.StartMainUnguarded(
        scopeLifetime,
        () => activeSessionsEvents.Sessions.Add(session),
        $"{nameof(SessionStarting)}");

      session.EvSessionFinished += OnEvSessionFinished;
      return collectorParams;

      // Unsubscribes first so that a later raise of the event does not run the handler again. It
      // then queues the lifetime termination and the removal on the shell locks under the scope
      // lifetime.
      void OnEvSessionFinished()
      {
        ourLogger.Verbose($"{nameof(OnEvSessionFinished)} session finished {sessionId}");

        session.EvSessionFinished -= OnEvSessionFinished;

        shellLocks.Queue(scopeLifetime, $"DpaRemoveSession", () =>
        {
          sessionScopeLifetimeDefinition.Terminate();
          activeSessionsEvents.Sessions.Remove(session);
        });
      }
    }
  }
}
