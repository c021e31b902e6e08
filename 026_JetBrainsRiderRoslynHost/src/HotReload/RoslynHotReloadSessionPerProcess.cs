/*
 * Bridges the backend hot-reload models and the Roslyn host session model for one process. Each
 * Prepare method forwards the request to the Roslyn side, then returns a backend result whose
 * start endpoint is wired to a handler: when the service is started, the handler starts the
 * matching Roslyn service and installs handlers that forward delta building, fetching and
 * applying, converting Rd types into backend types. Every handler is registered through
 * workerSchedulerProvider. SetBuildDeltaEndpoint maps build results for both runtime and debug
 * paths, resolving diagnostic project GUIDs to project-model view ids inside a background read
 * action.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd.Tasks;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.RdBackend.Common.Features.ProjectModel.View;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Roslyn.Host.Utils;
using JetBrains.Roslyn.Host.Utils.Multithreading;
using JetBrains.Util;

namespace JetBrains.Rider.Roslyn.Host.HotReload
{
  public class RoslynHotReloadSessionPerProcess
  {
    private readonly RdHotReloadSessionModel sessionModel;
    /// <summary>
    /// Every handler in this class is registered on this scheduler, and SetBuildDeltaEndpoint
    /// asserts that its handler runs on the Roslyn host thread.
    /// </summary>
    private readonly RoslynHostSchedulerProvider workerSchedulerProvider;
    private readonly ISolution solution;
    /// <summary>
    /// Used only to turn projects found by GUID into the ids placed in backend compilation
    /// diagnostics.
    /// </summary>
    private readonly ProjectModelViewHost projectModelViewHost;
    
    public RoslynHotReloadSessionPerProcess(RdHotReloadSessionModel sessionModel, RoslynHostSchedulerProvider workerSchedulerProvider, ISolution solution, ProjectModelViewHost projectModelViewHost)
    {
      this.sessionModel = sessionModel;
      this.workerSchedulerProvider = workerSchedulerProvider;
      this.solution = solution;
      this.projectModelViewHost = projectModelViewHost;
    }

    public async Task<BackendPrepareRuntimeHotReloadResult> PrepareRuntimeHotReloadAsync(Lifetime beforeLifetime, BackendPrepareRuntimeHotReloadArg args)
    {
      var arg = new RdPrepareRuntimeHotReloadArg(args.NamePipe);
      var roslynPrepareResult = await sessionModel.PrepareRuntimeHotReload.Start(beforeLifetime, arg).AsTask();
      var connectionState = roslynPrepareResult.ConnectionState;
      var result = new BackendPrepareRuntimeHotReloadResult(roslynPrepareResult.ConnectionState, roslynPrepareResult.ProcessId);
      // Only a successful connection gets a start handler; for any other state the result is
      // returned with the process id and state but with its start endpoint left unhandled.
      if (connectionState != HotReloadAgentConnectionState.Success)
        return result;
      
      result.StartRuntimeHotReloadService.SetRoslynHandler(workerSchedulerProvider,
        async (lifetime, unit) =>
        {
          var service = new BackendRuntimeHotReloadService();
          var roslynService = await roslynPrepareResult.StartRuntimeHotReloadService.Start(lifetime, unit).AsTask();

          SetBuildDeltaEndpoint(service.BuildDelta, buildDeltaLifetime => roslynService.BuildDelta.Start(buildDeltaLifetime, Unit.Instance).AsTask());
          
          service.ApplyHotReloadDelta.SetRoslynHandler(workerSchedulerProvider,
            async (lf, buildId) => new BackendApplyDeltaResult((await roslynService.ApplyHotReloadDelta.Start(lf, buildId).AsTask()).Diagnostics.Select(x => new BackendHotReloadApplyDeltaDiagnostic(x.ModuleName, x.Message)).ToList()));

          service.GetHotReloadDelta.SetRoslynHandler(workerSchedulerProvider,
            async (lf, buildId) => (await roslynService.GetHotReloadDelta.Start(lf, buildId).AsTask())
              .Select(d => new BackendHotReloadDelta(d.ModuleId, d.MetadataDelta, d.IlDelta, d.PdbDelta, d.UpdatedTypes, d.RequiredCapabilities)).ToList());

          return service;
        });

      return result;
    }
    
    public async Task<BackendPrepareDebugHotReloadResult> PrepareDebugHotReloadAsync(Lifetime beforeLifetime, BackendPrepareDebugHotReloadArg args)
    {
      // Only the process id is forwarded, and unlike the runtime path there is no connection-state
      // check, so the start handler is always installed.
      var arg = new RdPrepareDebugHotReloadArg(args.ProcessId);
      var roslynPrepareResult = await sessionModel.PrepareDebugHotReload.Start(beforeLifetime, arg).AsTask();

      var backendPrepareResult = new BackendPrepareDebugHotReloadResult(roslynPrepareResult.ProcessId);
      backendPrepareResult.StartDebugHotReloadService.SetRoslynHandler(workerSchedulerProvider,
        async (lifetime, serviceArg) =>
        {
          var backendService = new BackendDebugHotReloadService();
          var roslynService = await roslynPrepareResult.StartDebugHotReloadService.Start(lifetime, new RdDebugHotReloadServiceArg(serviceArg.Port, serviceArg.Id)).AsTask();

          // Each pause-session start opens a new Roslyn pause session under pauseSessionLifetime
          // and returns a backend model that only forwards BuildDelta.
          backendService.StartPauseSession.SetRoslynHandler(workerSchedulerProvider, async (pauseSessionLifetime, _) =>
          {
            var roslynPauseSession = await roslynService.StartPauseSession.Start(pauseSessionLifetime, Unit.Instance).AsTask();
            var backendPauseSession = new BackendDebugPauseSessionModel();
            
            SetBuildDeltaEndpoint(backendPauseSession.BuildDelta, buildDeltaLifetime => roslynPauseSession.BuildDelta.Start(buildDeltaLifetime, Unit.Instance).AsTask());
            
            return backendPauseSession;
          });
          
          // Delta fetching belongs to the debug service itself, not to a pause session, so it
          // stays available across pause sessions.
          backendService.GetHotReloadDelta.SetRoslynHandler(workerSchedulerProvider,
            async (getDeltaLifetime, buildId) => (await roslynService.GetHotReloadDelta.Start(getDeltaLifetime, buildId).AsTask())
              .Select(d => new BackendHotReloadDelta(d.ModuleId, d.MetadataDelta, d.IlDelta, d.PdbDelta, d.UpdatedTypes, d.RequiredCapabilities)).ToList());

          return backendService;
        });
      return backendPrepareResult;
    }
    
    /// <summary>
    /// Installs a handler that awaits buildDeltaAsync and maps its kind: Success carries the build
    /// id and no diagnostics, NoChangesFound and ChangesNotCompiled carry neither, and
    /// CompilationError carries diagnostics but no build id.
    /// </summary>
    private void SetBuildDeltaEndpoint(IRdEndpoint<Unit, BackendHotReloadBuildDeltaResult> buildDeltaEndpoint, Func<Lifetime, Task<RdHotReloadBuildDeltaResult>> buildDeltaAsync)
    {
      buildDeltaEndpoint.SetRoslynHandler(workerSchedulerProvider,
        async (buildDeltaLifetime, _) =>
        {
          workerSchedulerProvider.AssertRoslynHostThread();
          // The Roslyn result is deconstructed into kind, diagnostics and build id; which of them
          // is used depends on the kind.
          var (kind, diagnostics, buildId) = await buildDeltaAsync(buildDeltaLifetime);
          switch (kind)
          {
            case RdHotReloadBuildRoslynDeltaResultKind.Success:
              return new BackendHotReloadBuildDeltaResult(HotReloadBuildDeltaResultKind.Success, null, buildId);
            case RdHotReloadBuildRoslynDeltaResultKind.NoChangesFound:
              return NoChangesFound();
            case RdHotReloadBuildRoslynDeltaResultKind.ChangesNotCompiled:
              return ChangesNotCompiled();
            case RdHotReloadBuildRoslynDeltaResultKind.CompilationError:
              // A compilation error must arrive with diagnostics; null throws, which faults the
              // endpoint call instead of returning a result.
              if (diagnostics is null)
                throw new ArgumentException("Diagnostics = null, but kind = Failed");
              // Project lookups read the solution model, so they run in a background read action
              // bound to buildDeltaLifetime.
              return await ShellLifetimes.StartBackgroundRead(buildDeltaLifetime, () =>
              {
                var list = diagnostics.SelectNotNull(x =>
                {
                  var project = solution.GetProjectByGuid(x.ProjectGuid);
                  // A diagnostic whose project GUID no longer resolves is dropped by
                  // SelectNotNull: three diagnostics with one unknown GUID give a list of two.
                  if (project == null)
                    return null;
                  var hostId = projectModelViewHost.GetIdByItem(project);
                  return new BackendHotReloadDiagnostic(x.DiagnosticId, x.Message, hostId, x.FilePath, x.Coords.Line, x.Coords.Column);
                }).ToList();
                return new BackendHotReloadBuildDeltaResult(HotReloadBuildDeltaResultKind.CompilationError, list, null);
              }, false);
            // Any kind not listed above throws instead of being mapped.
            default:
              throw new ArgumentOutOfRangeException();
          }
        });
    }

    /// <summary>
    /// Internal factories let other code in the assembly build the same no-change result without
    /// diagnostics or build id.
    /// </summary>
    internal static BackendHotReloadBuildDeltaResult NoChangesFound()
    {
      return new BackendHotReloadBuildDeltaResult(HotReloadBuildDeltaResultKind.NoChangesFound, null, null);
    }

    internal static BackendHotReloadBuildDeltaResult ChangesNotCompiled()
    {
      return new BackendHotReloadBuildDeltaResult(HotReloadBuildDeltaResultKind.ChangesNotCompiled, null, null);
    }
  }
}
