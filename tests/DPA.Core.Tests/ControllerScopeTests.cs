/*
 * Builds a controller scope from a small shell builder and a test configurator, then checks the
 * mediator's process-starting path against a facade that records each call. The other tests check
 * DpaModeDetector's table of applied modes and how ProcessTree offers children to a walker and
 * drops a stopped process. CreateScope registers the shell services, builds the scope, then hands
 * the facade to the provider singleton that the mediator's provider array holds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.EventPipe;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util.Concurrency.Threading;

namespace DPA.Core.Tests
{
  public class ControllerScopeTests
  {
    [Fact]
    public async Task ProcessStartingGetsTheFacadesCollectorParametersAndTheSessionsStorage()
    {
      using var definition = new LifetimeDefinition();
      // The facade answers every SessionStarting with these fixed parameters: two flags and a
      // refresh interval of 1000.
      var facade = new ParametersFacade(new CollectorParameters(CollectFlags.ProcessEvents | CollectFlags.RuntimeMetadata, 1000));
      var scope = CreateScope(definition.Lifetime, facade);
      var mediator = scope.Builder.Build<IRiderMediator>();
      var configuration = new BuildConfigurationInfo(new BuildConfigurationId("Debug"), "Debug");

      var started = await mediator.OnProcessStarting(configuration, false, "/app/App.dll", new StartingEnvironmentVars(null, null, null, null), new ProcessListenerEvents(), null);
      // The same start with "DISABLE" as the first environment value gets empty parameters.
      var disabled = await mediator.OnProcessStarting(configuration, false, "/app/App.dll", new StartingEnvironmentVars("DISABLE", null, null, null), new ProcessListenerEvents(), null);

      // The configurator's EventPipe mode is what selects the EventPipe controller provider.
      Assert.IsType<EventPipeCollectorControllerProvider>(scope.Builder.Build<ICollectorControllerProvider>());
      Assert.Equal(CollectFlags.ProcessEvents | CollectFlags.RuntimeMetadata, started.CollectorParameters.Flags);
      Assert.Equal(1000, started.CollectorParameters.RefreshInterval);
      Assert.NotNull(started.StreamingFileHandle);
      // Only one path is recorded, so the disabled start never reached the facade's
      // SessionStarting.
      Assert.Equal(new[] { "/app/App.dll" }, facade.ExePaths);
      Assert.True(disabled.CollectorParameters.IsEmpty);
      // Each start draws a new id from the generator registered as Func<MediatorSessionId>.
      Assert.NotEqual(started.MediatorSessionId, disabled.MediatorSessionId);
    }

    [Fact]
    public void AppliedModeFollowsProcessModeThenAgentFlagThenProfiler()
    {
      // Enabled gives EnabledIgnoreProfiler whatever the other two arguments are.
      Assert.Equal(DpaAppliedMode.EnabledIgnoreProfiler, DpaModeDetector.GetAppliedMode(DpaMode.Enabled, false, true));
      // Auto with false as the second argument gives Disabled.
      Assert.Equal(DpaAppliedMode.Disabled, DpaModeDetector.GetAppliedMode(DpaMode.Auto, false, false));
      // Auto with true, true gives EnabledIgnoreProfiler.
      Assert.Equal(DpaAppliedMode.EnabledIgnoreProfiler, DpaModeDetector.GetAppliedMode(DpaMode.Auto, true, true));
      // Auto with null as the second argument gives Disabled even though the third is true.
      Assert.Equal(DpaAppliedMode.Disabled, DpaModeDetector.GetAppliedMode(DpaMode.Auto, null, true));
      // An empty environment dictionary gives EnabledAwaitProfiler.
      Assert.Equal(DpaAppliedMode.EnabledAwaitProfiler, DpaModeDetector.GetAppliedMode(new Dictionary<string, string>()));
    }

    [Fact]
    public void ProcessTreeOffersTheDescendantsOfTakenChildrenOnly()
    {
      var tree = new ProcessTree();
      // The stub for process 1 exists before its start event; the start at 192 fills it in, which
      // the assertion on image name "app1" checks.
      var stub = tree.CreateProcessStub(1);
      tree.OnProcessStart(Start(1, 0));
      tree.OnProcessStart(Start(2, 1));
      tree.OnProcessStart(Start(3, 2));
      // Tree: 1 has children 2 and 4; 2 has child 3 and 4 has child 5.
      tree.OnProcessStart(Start(4, 1));
      tree.OnProcessStart(Start(5, 4));
      var offered = new List<int>();

      // Returning true takes a child, so its descendants are offered next; 4 is declined, so 5 is
      // never offered, giving the order 2, 3, 4.
      tree.WalkChildren(1, child =>
      {
        offered.Add(child.ProcessId);
        return child.ProcessId != 4;
      });
      // After the stop, 2 is gone from the tree while its child 3 keeps a live lifetime.
      tree.OnProcessStop(2);

      Assert.Equal("app1", stub.ProcessStartInfo.ImageName);
      Assert.Equal(new[] { 2, 3, 4 }, offered);
      Assert.Null(tree.GetProcess(2));
      Assert.True(tree.GetProcess(3).Lifetime.IsAlive);
    }

    /// <summary>
    /// Every process gets image name "app" plus its pid and mode Auto.
    /// </summary>
    private static ProcessStartInfo Start(int pid, int parent) => new(pid, DateTime.UtcNow, parent, "app" + pid, false, null, DpaMode.Auto);

    private static Assembler.ControllerScope CreateScope(Lifetime lifetime, IProcessorFacade facade)
    {
      // The shell supplies the lifetime, schedulers, logs collector and statistics that the
      // controller scope builds on.
      var shell = new Builder("Shell", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
      shell.Treat<Lifetime>().AsInstance(lifetime);
      shell.Treat<ITaskSchedulerManager>().AsCreated<TaskSchedulerManager>().AsSingleton(lifetime);
      shell.Treat<PrioritySchedulers>().AsIs().AsSingleton(lifetime);
      shell.Treat<ILogsCollector>().AsInstance(new DefaultLogsCollector());
      shell.Treat<ISolutionStatistics>().AsInstance(new SolutionStatistics(DispatchProxy.Create<IDpaUsagesCollector, NoUsages>()));
      // The scope runs on its own sequential scheduler and calls the configurator to set up its
      // registrations.
      var scope = new Assembler.ControllerScope(lifetime, new SequentialScheduler("controller"), new Configurator(), shell);
      // The facade is set after the scope exists, on the provider singleton the mediator later
      // reads.
      scope.Builder.Build<DpaProcessorFacadeProvider>().SetFacade(lifetime, facade);
      return scope;
    }

    // The backend's part: the collector mode, session ids, the facade providers and the mediator.
    private sealed class Configurator : IControllerScopeConfigurator, ICollectorControllerMode
    {
      public CollectorControllerMode Mode => CollectorControllerMode.EventPipe;

      public void SetupControllerScope(Assembler.ControllerScope scope, Lifetime lifetime)
      {
        scope.Builder.Treat<ICollectorControllerMode>().AsInstance(this);
        // The generator's GetNextSessionId method group becomes the factory, so each call yields
        // the next id.
        scope.Builder.Treat<Func<MediatorSessionId>>().AsCreatedWith<MediatorSessionIdGenerator>(generator => generator.GetNextSessionId);
        scope.Builder.Treat<DpaProcessorFacadeProvider>().AsIs().AsSingleton(lifetime);
        // The array is built from the singleton provider, so it holds the instance CreateScope
        // gave the facade.
        scope.Builder.Treat<IProcessorFacadeProvider[]>().AsCreatedWith<DpaProcessorFacadeProvider>(provider => new IProcessorFacadeProvider[] { provider });
        scope.Builder.Treat<IRiderMediator>().AsCreated<RiderMediator>().AsSingleton(lifetime);
      }
    }

    private sealed class ParametersFacade(CollectorParameters parameters) : IProcessorFacade
    {
      /// <summary>
      /// Records the exe path of each SessionStarting call, in call order.
      /// </summary>
      public List<string> ExePaths { get; } = new();

      public Task<CollectorParameters> SessionStarting(IProcessorFacade.SessionStartingArgs args, IDataSession dataSession, ProcessLifetime processLifetime)
      {
        ExePaths.Add(args.ProcessInfo.ExePath);
        return Task.FromResult(parameters);
      }
    }

    public class NoUsages : DispatchProxy
    {
      /// <summary>
      /// Every proxied call returns the default of a value return type (false, 0) and null for void
      /// or reference types, so each collector call has no effect.
      /// </summary>
      protected override object Invoke(MethodInfo targetMethod, object[] args) =>
        targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
    }
  }
}
