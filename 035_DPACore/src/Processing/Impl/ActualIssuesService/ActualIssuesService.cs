/*
 * Keeps the live set of actual issues by feeding one merger from three sources: issues reported by
 * the suspicion matcher, issues reloaded from the archive, and session lifecycle events. Every
 * event handler and public method takes the same lock, so changes to the merger, the archive and
 * the session counter never run at the same time. Each new session raises an active-session
 * counter and watches module loads. When the session finishes, IL hashes are computed for its
 * persisted modules, the merger is told and the counter drops. State reads Processing while any
 * session is active, otherwise the loading state, which becomes Ready once LoadActualIssues runs
 * through without cancellation.
 */
using System;
using System.Linq;
using System.Threading;
using DPA.Core.Assembler;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Presentation;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Session;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public class ActualIssuesService : IActualIssuesService
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ActualIssuesService>();

    private readonly Lifetime              myLifetime;
    private readonly IMerger               myMerger;
    private readonly IssuesArchive         myIssuesArchive;

    [NotNull]
    private readonly IOutdateSettings myOutdateSettings;

    [NotNull]
    private readonly IIssueTypeServiceLocator<IIssuePersistenceHelper> myIssuePersistenceHelperServiceLocator;
    private readonly IProcessingStatisticsCollector                    myProcessingStatisticsCollector;

    private readonly IAsyncDataController<int>             mySessionsCountDataController;
    private readonly IAsyncDataController<ProcessingState> myLoadingStateDataController;
    private readonly object myLock = new object();

    public ActualIssuesService(
      [NotNull] ISuspicionMatcherService  suspicionMatcherService,
      [NotNull] IOutdaterArchiveStorage   outdaterArchiveStorage,
      [NotNull] IOutdateSettings          outdateSettings,
      [NotNull] IActiveSessionsFacade     activeSessionsFacade,
      [NotNull] IStringStorage            stringStorage,
      [NotNull] IIssueTypeServiceLocator<IIssuePersistenceHelper> issuePersistenceHelperServiceLocator,
      [NotNull] IProcessingStatisticsCollector processingStatisticsCollector,
      [NotNull] IIssueStorage                  issueStorage,
      [NotNull] IScopeRunner                   scopeRunner,
                Lifetime                       lifetime)
    {
      // Child of the given lifetime; the archive, the merger and every subscription below are
      // bound to it.
      myLifetime     = Lifetime.Define(lifetime, nameof(ActualIssuesService)).Lifetime;
      myOutdateSettings = outdateSettings;
      myIssuePersistenceHelperServiceLocator = issuePersistenceHelperServiceLocator ?? throw new ArgumentNullException(nameof(issuePersistenceHelperServiceLocator));
      myProcessingStatisticsCollector = processingStatisticsCollector ?? throw new ArgumentNullException(nameof(processingStatisticsCollector));
      // The session count starts at 0 and the loading state at Processing, so State reads
      // Processing until archive loading finishes.
      var group                      = DataProviders.CreateAsyncGroup();
      mySessionsCountDataController  = DataProviders.CreateAsync(0,                           group);
      myLoadingStateDataController   = DataProviders.CreateAsync(ProcessingState.Processing, group);
      myIssuesArchive                = new IssuesArchive(myLifetime, outdaterArchiveStorage, stringStorage);
      myMerger                       = new Merger(myLifetime, myIssuesArchive, issueStorage);
      ActualIssues = myMerger.ActualIssues;

      // New and existing issues are handled the same way, both going to AddIssue under the shared
      // lock.
      suspicionMatcherService.OnNewIssue.Advise(myLifetime, issue =>
      {
        lock (myLock)
        {
          ourLogger.Trace("OnNewIssue {0} from session {1}", issue.IssueId, issue.SessionId);
          myMerger.AddIssue(issue);
        }
      });

      suspicionMatcherService.OnExistingIssue.Advise(myLifetime, issue =>
      {
        lock (myLock)
        {
          ourLogger.Trace("OnExistingIssue {0} from session {1}", issue.IssueId, issue.SessionId);
          myMerger.AddIssue(issue);
        }
      });

      // Each session appearing in the active set goes through OnNewSession; its end is tracked
      // through the session's own finished event, not through this collection.
      activeSessionsFacade.Sessions.ForEachItem(myLifetime, (_, session) =>
      {
        lock (myLock)
        {
          ourLogger.Trace("OnNewSession {0}", session.Id);
          OnNewSession(session);
        }
      });

      // For example, 2 active sessions with loading Ready gives Processing, while 0 sessions with
      // loading Ready gives Ready.
      State = mySessionsCountDataController
        .Combine(myLoadingStateDataController.Switch(), (sessionsCount, loadingState) => sessionsCount > 0 ? ProcessingState.Processing : loadingState);
    }

    /// <summary>
    /// Loads each archived issue through the persistence helper for its type and hands it to the
    /// merger, unless it is outdated or the archive cannot load it, in which case the entry is
    /// removed. Logger.Catch confines a failure to one entry so the loop goes on.
    /// </summary>
    public void LoadActualIssues(CancellationToken cancellationToken)
    {
      using (myProcessingStatisticsCollector.Loading())
      {
        lock (myLock)
        {
          foreach (var (issueId, issueType) in myIssuesArchive.EnumerateArchive(cancellationToken))
          {
            // Returning here skips the Ready assignment, so State keeps reporting Processing after
            // a cancelled load.
            if (cancellationToken.IsCancellationRequested)
              return;

            Logger.Catch(() =>
            {
              var issue = myIssuePersistenceHelperServiceLocator[issueType].LoadIssue(issueId);

              // Age is measured from the start of the session holding the last occurrence over
              // threshold; types with no configured timeout are never outdated here. Example:
              // timeout 7 days, session started 10 days ago, 10 >= 7, so the entry is removed.
              if (myOutdateSettings.TryGetOutdateTimeout(issueType, out var outdateTimeout) && DateTime.Now - issue.LastOccurrenceOverThreshold.SessionInfo.StartTimestampLocal >= outdateTimeout)
              {
                myIssuesArchive.RemoveNotLoadedIssue(issueId);
                return;
              }

              if (!myIssuesArchive.TryLoadIssue(issueId))
              {
                myIssuesArchive.RemoveNotLoadedIssue(issueId);
                return;
              }

              myMerger.AddArchivedIssue(issue);
            });
          }

          myLoadingStateDataController.Value = ProcessingState.Ready;
        }
      }
    }
    
    public void Outdate(IssueId issueId)
    {
      lock (myLock)
      {
        using (myProcessingStatisticsCollector.Outdating())
        {
          ourLogger.Verbose("Manually outdate issue {0}", issueId);
          myMerger.OutdateIssue(issueId);
        }
      }
    }

    private void OnNewSession(ISession session)
    {
      // Raised here and lowered only in SessionOnFinished, so State stays Processing until every
      // counted session has finished.
      mySessionsCountDataController.Value++;
      ourLogger.Verbose("Active sessions count: {0}", mySessionsCountDataController.Value);

      // A separate child lifetime lets the module-load subscription end when the session finishes,
      // while the service lifetime lives on.
      var modulesSubscriptionLifetimeDefinition = Lifetime.Define(myLifetime, "Modules subscription");

      session.EvSessionFinished += SessionOnEvSessionFinished;
      session.Modules.OnMetadataModuleLoad.Advise(modulesSubscriptionLifetimeDefinition.Lifetime, metadataModule =>
      {
        lock (myLock)
        {
          ourLogger.Trace($"OnModuleLoad {metadataModule.Path} MVID {metadataModule.Mvid}");

          // Modules without IL are skipped.
          if (metadataModule.IsIlAvailable)
            SessionOnModuleLoaded(metadataModule);
        }
      });

      // The handler detaches itself before doing anything else, so a repeated finished event is
      // not handled again.
      void SessionOnEvSessionFinished()
      {
        session.EvSessionFinished -= SessionOnEvSessionFinished;

        lock (myLock)
        {
          ourLogger.Trace("OnSessionFinished {0}", session.Id);
          // Terminated before finishing work so no module-load callback for this session runs
          // afterwards.
          modulesSubscriptionLifetimeDefinition.Terminate();
          SessionOnFinished(session);
        }
      }
    }

    private void SessionOnFinished(ISession session)
    {
      ourLogger.Verbose("Session (id:{0}) finished received", session.Id);

      using (myProcessingStatisticsCollector.IlHashCalculation())
      {
        var sessionModules = session.Metadata.SessionModules;
        // The loop index serves both as the position in MetadataModules and as the id passed to
        // IsModulePersisted.
        for (var moduleId = 0; moduleId < session.Modules.MetadataModules.Count; moduleId++)
        {
          var module = session.Modules.MetadataModules[moduleId];
          if (module.Mvid == Guid.Empty || !sessionModules.IsModulePersisted(moduleId))
            continue;

          // Lazy, so the module file is opened only if CalculateIlHashes actually asks for its
          // metadata.
          var lazyModuleMetadata =
            new Lazy<IModuleMetadata>(() =>
              new ModuleMetadata(module.Path));

          try
          {
            myIssuesArchive.CalculateIlHashes(lazyModuleMetadata, module, session);
          }
          finally
          {
            // Disposed in finally even when hashing throws, and only if the metadata was ever
            // created.
            if (lazyModuleMetadata.IsValueCreated)
              lazyModuleMetadata.Value.Dispose();
          }
        }

        // The merger is told only after hashes for all of the session's modules are computed.
        myMerger.OnSessionFinished(session);

        mySessionsCountDataController.Value--;
        ourLogger.Verbose("Active sessions count: {0}", mySessionsCountDataController.Value);
      }
    }

    private void SessionOnModuleLoaded(MetadataModule module)
    {
      // The MVID is checked twice, once on the session's record and once after reading the file;
      // the archive's Outdate runs only when both are non-empty.
      if (module.Mvid == Guid.Empty)
        return;

      using (var metadataModule = new ModuleMetadata(module.Path))
      {
        if (metadataModule.MVID == Guid.Empty)
          return;

        myIssuesArchive.Outdate(metadataModule);
      }
    }

    public IDictionaryEvents<IssueId, DPA.Core.Model.Issue> ActualIssues { get; }

    /// <summary>
    /// Processing - now means any processing activity - processing new sessions and/or loading issues from Archive
    /// </summary>
    public IAsyncDataProvider<ProcessingState> State { get; }
  }
}
