using System.Threading.Tasks;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.ProjectModel;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.RdBackend.Common.Features.ProjectModel.View;
using JetBrains.Roslyn.Host.ExternalProcess;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Roslyn.Host.Integration.Monitor;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Roslyn.Host.Utils;
using JetBrains.Roslyn.Host.Utils.Multithreading;
using JetBrains.Util;
using JetBrains.Lifetimes;
using JetBrains.Core;
using JetBrains.Threading;

namespace JetBrains.Rider.Roslyn.Host.HotReload
{
  /// <summary>
  /// Bridges the frontend hot reload model to the Roslyn worker; all handlers run on the Roslyn
  /// host thread.
  /// </summary>
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  internal sealed class RoslynHotReloadManager
  {
    private readonly ILogger myLogger;
    private readonly ISolution mySolution;
    private readonly IRoslynFacade myRoslynFacade;
    private readonly ProjectModelViewHost myProjectModelViewHost;
    private readonly RoslynInitializedMonitor myRoslynInitializedMonitor;
    private readonly RoslynHotReloadStatus myHotReloadStatus;
    private readonly RoslynExternalProcessManager myRoslynExternalProcess;
    private readonly RoslynHostSchedulerProvider myRoslynSchedulerProvider;

    public RoslynHotReloadManager(ILogger logger, Lifetime lifetime, SolutionModel solutionModel,
      ISolution solution,
      IRoslynFacade roslynFacade, ProjectModelViewHost projectModelViewHost,
      RoslynInitializedMonitor roslynInitializedMonitor, RoslynHotReloadStatus hotReloadStatus,
      RoslynExternalProcessManager roslynExternalProcess, RoslynHostSchedulerProvider roslynSchedulerProvider)
    {
      myLogger = logger;
      mySolution = solution;
      myRoslynFacade = roslynFacade;
      myProjectModelViewHost = projectModelViewHost;
      myRoslynInitializedMonitor = roslynInitializedMonitor;
      myHotReloadStatus = hotReloadStatus;
      myRoslynExternalProcess = roslynExternalProcess;
      myRoslynSchedulerProvider = roslynSchedulerProvider;

      var backendModel = solutionModel.GetCurrentSolution().GetRoslynFrontendModel();
      // A new session model replaces the previous one and ends its lifetime; the handler is moved
      // onto the Roslyn host thread.
      backendModel.HotReloadBackendSession.View(lifetime, (lt, model) => 
        myRoslynSchedulerProvider.Scheduler.Queue(() => ViewEncBackendSession(lt, model)));
    }

    /// <summary>
    /// A null model means no frontend session, so nothing is wired for this lifetime.
    /// </summary>
    private void ViewEncBackendSession(Lifetime lifetime, BackendHotReloadManagerModel? frontendManagerModel)
    {
      myRoslynSchedulerProvider.AssertRoslynHostThread();
      if (frontendManagerModel == null) return;

      var frontendSessionLtd = lifetime.CreateNested();
      var frontendSessionLifetime = frontendSessionLtd.Lifetime;

      // A worker crash reports Error and ends the whole frontend session, since its handlers
      // depend on the worker.
      myRoslynExternalProcess.WorkerExitedUnexpectedly.Change.Advise(frontendSessionLifetime, exited =>
      {
        if (!exited) return;
        frontendManagerModel.Status.Set(Status.Error);
        frontendSessionLtd.Terminate();
      });

      // Hot reload stays active only while this frontend session lives; debugger hosts wait on
      // this flag.
      myHotReloadStatus.Activate(frontendSessionLifetime);
      frontendManagerModel.StartHotReloadSession
        .SetRoslynHandler(myRoslynSchedulerProvider, StartHotReloadSessionModelAsync);
      
      // HotReloadManager still relies on Worker process to handle HotReloadSession and to be initialized
      myRoslynInitializedMonitor.Initialized.WhenTrue(frontendSessionLifetime,
        workerLifetime =>
        {
          // Runs again for every worker restart while the frontend session lives, building a fresh
          // worker model each time.
          SetupHotReloadWorker(frontendSessionLifetime, workerLifetime, frontendManagerModel);
        });

      myLogger.Trace("Hot Reload Session Started");
    }
    
    private void SetupHotReloadWorker(Lifetime frontendLifetime, Lifetime workerLifetime, BackendHotReloadManagerModel frontendManagerModel)
    {
      // Execute on the worker thread (Roslyn Host Thread?) in order to synchronize the cancellation order with various 
      // Worker and BackendHotReloadManagerModel handlers
      myRoslynSchedulerProvider.AssertRoslynHostThread();
      
      workerLifetime.TryOnTermination(() =>
      {
        // Termination of the worker lifetime does not mean termination of Hot Reload frontend session.
        //
        // Hot Reload connection to worker may cease to exist because of two reasons: 
        // 1. After Hot Reload session already started:
        //   a. Hot Reload session calls terminate on some error.
        //   b. Worker calls terminate because of some error
        //   c. Rider recreates worker session (toggle checkbox in feature settings without stop session).
        //
        // 2. Before Hot Reload session started.
        //   a. Rider User clicks cancel during start session execution;
        //   b. Worker has not answered on initialization for a long time.
        
        if (frontendLifetime.IsAlive)
        {
          // not our case.
          return;
        }

        // Reached only when the frontend session ended together with or before the worker.
        frontendManagerModel.Status.Set(Status.Error); // report #2.a
      });

      // The Ready subscription must end when either side ends, so a late Ready cannot report a
      // stale session.
      var commonLifetime = Lifetime.Intersect(frontendLifetime, workerLifetime);
      var encDiagnosticsEnabled = frontendManagerModel.EncDiagnosticsEnabled;
      InitWorkerManagerModel(frontendManagerModel, encDiagnosticsEnabled, commonLifetime);
    }

    private void InitWorkerManagerModel(BackendHotReloadManagerModel frontendManagerModel, bool encDiagnosticsEnabled,
      Lifetime commonLifetime)
    {
      myLogger.Trace($"Init Worker Model, {nameof(encDiagnosticsEnabled)}={encDiagnosticsEnabled}");
      // ScopeModel returns false when no worker model is available; the frontend status then stays
      // as it was.
      if (!myRoslynFacade.ScopeModel(workerModel =>
          {
            var workerManagerModel = new RdHotReloadManagerModel(encDiagnosticsEnabled);
            // Assigning replaces any model left from an earlier worker, making the new settings
            // take effect.
            workerModel.RoslynHotReloadManagerModel.Value = workerManagerModel;

            // Only the first Ready counts; the frontend is told Initialized once per worker
            // connection.
            workerManagerModel.Ready.AdviseOnce(commonLifetime, _ => ReportHotReloadIsReady(frontendManagerModel));

            myLogger.Trace("Worker Model Initialized");
          }))
      {
        myLogger.Warn("Failed to init Worker Model: Roslyn Worker is unavailable");
      }
    }

    private void ReportHotReloadIsReady(BackendHotReloadManagerModel frontendManagerModel)
    {
      myLogger.Trace($"Hot Reload is ready");
      frontendManagerModel.Status.Set(Status.Initialized);
    }

    /// <summary>
    /// Returns null when the worker is unavailable, which the frontend receives as a missing
    /// session.
    /// </summary>
    private async Task<BackendHotReloadSessionModel?> StartHotReloadSessionModelAsync(Lifetime lifetime, Unit d)
    {
      myRoslynSchedulerProvider.AssertRoslynHostThread();

      var workerSessionModel = await myRoslynFacade.ScopeModelAsync(lifetime, async (lt, model) =>
        await model.RoslynHotReloadManagerModel.Value!.StartHotReloadSession.Start(lt, Unit.Instance,
          null).AsTask());

      if (workerSessionModel == null)
      {
        myLogger.Warn("Unable to start Hot Reload session, worker is unavailable");
        return null;
      }

      // start hot reload session backed by worker session
      var frontendSessionModel = new BackendHotReloadSessionModel();

      // One session object serves both runtime and debug preparation for this worker session.
      var session =
        new RoslynHotReloadSessionPerProcess(workerSessionModel, myRoslynSchedulerProvider, mySolution,
          myProjectModelViewHost);

      frontendSessionModel.PrepareRuntimeHotReload.SetRoslynHandler(myRoslynSchedulerProvider,
        session.PrepareRuntimeHotReloadAsync);

      frontendSessionModel.PrepareDebugHotReload.SetRoslynHandler(myRoslynSchedulerProvider,
        session.PrepareDebugHotReloadAsync);

      return frontendSessionModel;
    }
  }
}
