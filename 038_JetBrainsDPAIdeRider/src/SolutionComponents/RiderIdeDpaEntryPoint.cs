/*
 * Starts DPA and IDE monitoring in Rider after solution loading has finished, and keeps them in
 * step with the settings. It mirrors the DPA enabled flag and the monitoring start mode between
 * the settings components and the protocol DPA model in both directions. It then watches whether
 * either feature is on. While at least one is on, it builds a controller scope once the frontend
 * has sent a collector mode. Inside that controller scope, separate DPA and monitoring scopes are
 * created and dropped as their own flags change. No scope creation is awaited by the caller.
 */
using System;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.DPA.Ide.Core.Assembler;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.DPA.Ide.Rider.Assembler;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Tasks;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Loggers;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Extension;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
  [SolutionComponent]
  public class RiderIdeDpaEntryPoint : ISolutionLoadTasksAsLateAsPossibleListener
  {
    private readonly Lifetime myLifetime;
    private readonly IsIdeDpaEnabledComponent myIsEnabledComponent;
    private readonly IsIdeMonitoringEnabledComponent myIsMonitoringEnabledComponent;
    private readonly ContainerComponents myContainerComponents;
    private readonly SolutionScopeComponent mySolutionScopeComponent;
    private readonly IShellLocks myLocks;
    private readonly ISolution mySolution;
    private readonly SolutionModel mySolutionModel;
    private readonly LoggerModel myLoggerModel;
    private static readonly ILogger ourLogger = Logger.GetLogger<RiderIdeDpaEntryPoint>();

    public RiderIdeDpaEntryPoint(Lifetime lifetime, IsIdeDpaEnabledComponent isEnabledComponent,
      IsIdeMonitoringEnabledComponent isMonitoringEnabledComponent, ContainerComponents containerComponents,
      SolutionScopeComponent solutionScopeComponent, IShellLocks locks, ISolution solution,
      SolutionModel solutionModel, LoggerModel loggerModel)
    {
      myLifetime = lifetime;
      myIsEnabledComponent = isEnabledComponent;
      myIsMonitoringEnabledComponent = isMonitoringEnabledComponent;
      myContainerComponents = containerComponents;
      mySolutionScopeComponent = solutionScopeComponent;
      myLocks = locks;
      mySolution = solution;
      mySolutionModel = solutionModel;
      myLoggerModel = loggerModel;
    }

    public async Task OnSolutionLoadAsLateAsPossibleAsync(OuterLifetime outerLifetime, ISolutionLoadTasksSchedulerThreading threading)
    {
      // Moves to the main thread before touching the protocol model.
      await threading.YieldToIfNeeded(outerLifetime, Scheduling.MainGuard);
      // Created once per solution load and shared by every controller scope built later.
      var dpaRiderProcessControlFlowModelExtContainer =
        new DpaRiderProcessControlFlowModelExtContainer(mySolutionModel, new MainThreadLifetime(myLifetime));
      var dpaModel = mySolution.GetProtocolSolution().GetDpaModel();
      var isDpaEnabledProperty = myIsEnabledComponent.IsEnabled;
      // Settings flow to the frontend, and SetEnabled requests from the frontend flow back to the
      // settings, so both sides stay in step.
      isDpaEnabledProperty.FlowInto(myLifetime, dpaModel.Enabled);
      dpaModel.SetEnabled.Advise(myLifetime, myIsEnabledComponent.SetEnabled);

      myIsMonitoringEnabledComponent.StartMode.FlowInto(myLifetime, dpaModel.MonitoringStartMode);
      // The start mode is kept in step the same two-way way: the settings component flows into the
      // model, and model changes call SetStartMode.
      dpaModel.MonitoringStartMode.Advise(myLifetime, myIsMonitoringEnabledComponent.SetStartMode);
      var isMonitoringEnabledProperty = myIsMonitoringEnabledComponent.IsEnabled;

      // Starts as an empty array, so the scope configurator has a value before the logger model
      // sends any categories. Each later set is copied into a new array.
      var enabledTraceCategories = new ViewableProperty<string[]>(EmptyArray<string>.Instance);
      myLoggerModel.TraceCategories.Select(myLifetime, categories => categories.ToArray()).FlowInto(myLifetime,
        enabledTraceCategories);

      ourLogger.Verbose($"Initializing {nameof(RiderIdeDpaEntryPoint)}");
      // The composed value is true while DPA or monitoring is enabled. View gives a lifetime that
      // ends when the value turns false, so every scope built below goes away once both are off.
      // For example, with DPA off and monitoring on, the controller scope stays and only the
      // monitoring scope is created.
      ReactiveEx.Compose(isDpaEnabledProperty, myLifetime, isMonitoringEnabledProperty, (d, m) => d || m)
        .View(myLifetime, (anyEnabledLifetime, isEnabled) =>
        {
          ourLogger.Verbose($"Any.Enabled {dpaModel.Enabled}");
          if (!isEnabled) return;

          // The scope lifetime ends at whichever comes first: solution close, or both features
          // turning off.
          var anyLifetime = mySolution.GetSolutionLifetimes().UntilSolutionCloseLifetime
            .Intersect(Lifetime.Define(anyEnabledLifetime, "DpaSolutionScope").Lifetime).With(lt =>
              lt.Id = "DpaSolutionScope&UntilSolutionClose");
          // A new scheduler is made for each enabled period. The controller, DPA and monitoring
          // scopes of that period are all created through it.
          var scheduler = new SequentialScheduler("RiderControllerSequentialScheduler",
            myLocks.Tasks.Scheduler);
          async Task CreateScopeTask() {
            // Before resolving any components, the factory waits for the frontend to report a
            // collector mode.
            var controllerScope = await scheduler.CreateScopeAsync<FrontendControllerScope>("ControllerScope", anyLifetime, ourLogger, async scopeLifetime =>
            {
              await AwaitCollectorMode(dpaModel, anyLifetime);
              var frontendControllerComponents = await mySolution.GetComponentAsync<FrontendControllerComponents>();
              var ideDotTraceViewerApi =
                await mySolution.TryGetComponentAsync<IDotTraceViewerApi>();

              return new FrontendControllerScope(scopeLifetime, ExternalProcessKind.Rider,
                new MainThreadLifetime(anyLifetime), scheduler, mySolutionScopeComponent, frontendControllerComponents,
                new RiderFrontendControllerScopeConfigurator(
                  dpaRiderProcessControlFlowModelExtContainer.ProcessControlFlow, enabledTraceCategories),
                ideDotTraceViewerApi);
            });

            // If no controller scope comes back, neither the DPA scope nor the monitoring scope is
            // attempted.
            if (controllerScope == null)
              return;
            
            // The DPA scope lives only while DPA stays enabled inside the controller scope's
            // lifetime. Turning DPA off ends that scope but leaves the controller scope alive.
            isDpaEnabledProperty.View(anyLifetime, (dpaEnabledLifetime, isDpaEnabled) =>
            {
              if (!isDpaEnabled)
                return;

              async Task CreateDpaScopeTask()
              {
                // Built on controllerScope.Builder, so the DPA scope shares the controller scope's
                // builder.
                var dpaScope = await scheduler.CreateScopeAsync<SolutionScope>("DpaScope",
                  dpaEnabledLifetime, ourLogger, dpaScopeLifetime =>
                  {
                    var riderFrontendDpaScopeConfigurator = new RiderFrontendDpaScopeConfigurator();
                    return Task.FromResult(new SolutionScope(dpaScopeLifetime, new MainThreadLifetime(dpaEnabledLifetime),
                      new CommonIdeDpaScopeConfigurator(riderFrontendDpaScopeConfigurator, myContainerComponents),
                      controllerScope.Builder));
                  });
                if (dpaScope != null)
                {
                  // Run happens back on the main thread and only while the solution-load lifetime
                  // is alive. When it did not run, Succeed is false and this is logged.
                  await threading.YieldToIfNeeded(outerLifetime, Scheduling.MainGuard);
                  var result = outerLifetime.TryExecute(lt =>
                  {
                    ourLogger.Verbose("Start DpaScope run");
                    dpaScope.Run();
                    ourLogger.Verbose("End DpaScope run");
                  }, true);
                  if (!result.Succeed)
                    ourLogger.Verbose("DpaScope is not run");
                }
              }

              // Not awaited, so the view callback returns at once.
              TaskEx.NoAwait(CreateDpaScopeTask());
            });
            
            isMonitoringEnabledProperty.View(anyLifetime, (monitoringLifetime, isMonitoringEnabled) =>
            {
              if (!isMonitoringEnabled)
                return;
              // Follows the same pattern as the DPA scope: it is keyed on the monitoring flag and
              // uses the shared controller builder.
              TaskEx.NoAwait(scheduler.CreateScopeAsync<FrontendMonitoringScope>("MonitoringScope", monitoringLifetime, ourLogger, async monitoringScopeLifetime =>
              {
                var frontendMonitoringComponents =
                  await mySolution.GetComponentAsync<FrontendMonitoringComponents>();
                return new FrontendMonitoringScope(monitoringScopeLifetime, frontendMonitoringComponents,
                  controllerScope.Builder);
              }));
            });
          }

          TaskEx.NoAwait(CreateScopeTask());
        });
    }

    /// <summary>
    /// Completes on the first CollectorMode value. AdviseOnce runs the handler a single time, so
    /// SetResult is called at most once. Controller scope creation waits here, so that
    /// RiderCollectorControllerMode has a mode to read.
    /// </summary>
    private static async Task AwaitCollectorMode(DpaModel dpaModel, Lifetime dpaLifetime)
    {
      ourLogger.Verbose($"scope creation");
      var collectorModeTaskCompletionSource = new TaskCompletionSource<Unit>();
      dpaModel.CollectorMode.AdviseOnce(dpaLifetime,
        _ => { collectorModeTaskCompletionSource.SetResult(Unit.Instance); });
      await collectorModeTaskCompletionSource.Task;
    }
  }
}
