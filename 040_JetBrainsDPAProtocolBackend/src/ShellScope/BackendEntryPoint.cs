/*
 * Drives the backend's scope lifecycle from protocol state. For each non-null DPA solution it
 * configures its collections and creates a sequential scheduler, then builds a controller scope on
 * that scheduler. Under the controller scope, a DPA scope exists while DpaEnabled is true. A
 * monitoring scope exists while the start mode is anything but MiniDump. Each nested scope
 * registers itself as a facade and raises a ready flag on the IDE-facing model for as long as it
 * lives. When the driving value changes, the scope's lifetime ends, which lowers the flag.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.DPA.Protocol.Backend.Assembler;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rider.Model;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Concurrency.Threading;

namespace JetBrains.DPA.Protocol.Backend.ShellScope;

[UsedImplicitly]
public class BackendEntryPoint
{
  private static readonly ILogger ourLogger = Logger.GetLogger<BackendEntryPoint>();

  public BackendEntryPoint(IDpaProtocolRoot root,
    IShellLocks shellLocks,
    DpaBackendShellScope backendShellScope,
    DpaRiderModel dpaBackendModel,
    Lifetime lifetime)
  {
    // The handler runs again for each new non-null solution, and solutionLifetime ends when the
    // solution is replaced or cleared.
    root.DpaSolution.ViewNotNull(lifetime, (solutionLifetime, solution) =>
    {
      // The same two options are set on each of the solution's eight collections before any scope
      // is built on top of them.
      solution.Strings.OptimizeNested = true;
      solution.Strings.Async = true;
     
      solution.StackTraces.OptimizeNested = true;
      solution.StackTraces.Async = true;
     
      solution.StackFrames.OptimizeNested = true;
      solution.StackFrames.Async = true;
     
      solution.Methods.OptimizeNested = true;
      solution.Methods.Async = true;
     
      solution.MethodNameParts.OptimizeNested = true;
      solution.MethodNameParts.Async = true;
     
      solution.Modules.OptimizeNested = true;
      solution.Modules.Async = true;
     
      solution.SequencePoints.OptimizeNested = true;
      solution.SequencePoints.Async = true;
     
      solution.Documents.OptimizeNested = true;
      solution.Documents.Async = true;
    
      // One scheduler per solution, so the controller, DPA and monitoring scopes for that solution
      // are created in sequence on the shell task scheduler.
      var scheduler = new SequentialScheduler("BackendSequentialScheduler", shellLocks.Tasks.Scheduler);
      
      async Task AdvanceProtocolState(SequentialScheduler scheduler, Lifetime anyLifetime,
        DpaProtocolSolution dpaProtocolSolution)
      {
        // Create the controller scope.
        var controllerScope = await scheduler.CreateScopeAsync("ControllerScope", anyLifetime, ourLogger,
          scopeLifetime =>
          {
            var controllerScopeConfigurator = new BackendControllerScopeConfigurator(dpaProtocolSolution);
            return Task.FromResult(
              new global::DPA.Core.Assembler.ControllerScope(
                scopeLifetime,
                scheduler,
                controllerScopeConfigurator,
                backendShellScope.Builder));
          });
        
        // A null result means no controller scope was created, and then neither the DPA nor the
        // monitoring scope is set up for this solution.
        if (controllerScope == null) return;
        dpaProtocolSolution.DpaEnabled.View(anyLifetime, (dpaEnabledLifetime, isDpaEnabled) =>
        {
          // A false value creates nothing. When DpaEnabled later becomes true, a new
          // dpaEnabledLifetime starts and a fresh scope is built.
          if (!isDpaEnabled) return;
          
          scheduler.CreateScopeAsync("DpaScope", dpaEnabledLifetime, ourLogger, async dpaScopeLifetime =>
          {
            //Wait protocol model creation & dpa source
            var dpaSource = await dpaProtocolSolution.DatabasePath.NextNotNullValueAsync(dpaScopeLifetime);

            var dpaScope =
              new global::DPA.Core.Assembler.SolutionScope(dpaScopeLifetime,
                new global::DPA.Core.Util.MainThreadLifetime(dpaEnabledLifetime),
                new BackendDpaScopeConfigurator(dpaSource), controllerScope.Builder);
            // The facade is tied to dpaScopeLifetime, so it is cleared when the scope ends.
            controllerScope.Builder.Build<global::DPA.Core.SolutionComponents.DPA.DpaProcessorFacadeProvider>()
              .SetFacade(dpaScopeLifetime, dpaScope);

            // Bracket sets DpaReady to true now and back to false when dpaScopeLifetime
            // terminates.
            dpaScopeLifetime.Bracket(() => dpaBackendModel.DpaReady.Value = true,
              () => dpaBackendModel.DpaReady.Value = false);
            return Task.FromResult(dpaScope);
          }).NoAwait();
        });
          
        dpaProtocolSolution.StartMode.View(anyLifetime, (monitoringEnabledLifetime, monitoringStartMode) =>
        {
          // MiniDump mode gets no monitoring scope. Every other start mode builds one.
          if (monitoringStartMode == ProtocolMonitoringStartMode.MiniDump) return;

          scheduler.CreateScopeAsync("MonitoringScope", monitoringEnabledLifetime, ourLogger,
            async monitoringScopeLifetime =>
            {
              // Waits for the IDE-side monitoring model to become non-null before building the
              // scope.
              var dpaProtocolModel = await dpaBackendModel.Monitoring.NextNotNullValueAsync(monitoringEnabledLifetime);
              var monitoringScope = new BackendMonitoringScope(monitoringScopeLifetime,
                dpaProtocolSolution,
                dpaProtocolModel,
                controllerScope.Builder);

              controllerScope.Builder.Build<global::DPA.Monitoring.Services.MonitoringProcessorFacadeProvider>()
                .SetFacade(monitoringScopeLifetime, monitoringScope);

              monitoringScopeLifetime.Bracket(() => dpaBackendModel.MonitoringReady.Value = true,
                () => dpaBackendModel.MonitoringReady.Value = false);
              return Task.FromResult(monitoringScope);
            }).NoAwait();
        });
      }
      
      // Not awaited, so the view handler returns at once while scope creation proceeds on the
      // scheduler.
      AdvanceProtocolState(scheduler, solutionLifetime, solution).NoAwait();
    });
  }
}
