using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Debugger.Common;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.TasksView.FramesProcessing;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Tests
{
  public class SessionComponentsTests
  {
    /// <summary>The services the debugger worker hands into each session.</summary>
    private class WorkerServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider
    {
    }

    private static ILifetimeScope BeginSession(IContainer container, DebuggerType debuggerType) =>
      container.BeginLifetimeScope(builder =>
      {
        builder.RegisterModule(new SessionComponentsModule(debuggerType, new HashSet<Assembly> { typeof(CorDebuggerSession).Assembly }));
        builder.RegisterGeneric(typeof(Mono.Debugging.Backend.ObjectId.ObjectIdManager<>)).As(typeof(Mono.Debugging.Backend.ObjectId.IObjectIdManager<>)).InstancePerLifetimeScope();
        builder.RegisterType<Mono.Debugging.Client.HeuristicPathResolver>().AsSelf().InstancePerLifetimeScope();
        builder.RegisterType<WorkerServices>().AsImplementedInterfaces();
        builder.RegisterInstance(new DebuggerSessionOptions());
      });

    private static IContainer BuildContainer()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule(new JetLifetimeModule());
      builder.RegisterModule(JetLoggingModule.Instance);
      return builder.Build();
    }

    [Fact]
    public void CoreClrSessionCreatesTheEngineComponents()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);

      var corSession = Assert.IsType<GenericCoreClrDebuggerSession>(session.Resolve<CorDebuggerSession>());
      Assert.True(corSession.IsNetCore);
      Assert.Same(session.Resolve<SosHost>(), corSession.SosHost);
      var factory = session.Resolve<IStackWalkerFactory>();
      Assert.IsType<CorLiveStackWalker>(factory.CreateStackWalker(StackWalkerType.Live));
      Assert.IsType<CorDumpStackWalker>(factory.CreateStackWalker(StackWalkerType.Dump));
      Assert.Same(factory, session.Resolve<IStackWalkerFactory>());
      Assert.Same(factory, corSession.StackWalkerFactory);
      // The task graph's frame processors and the async stepping filter come with the session too.
      Assert.NotNull(session.Resolve<CorStackFramesProcessorManager>());
      Assert.Equal(9, session.Resolve<IEnumerable<IStackFramesProcessor<ICorValue, ICorThread, ICorFrame>>>().Count());
      Assert.IsType<CSharpAsyncFrameFilter>(Assert.Single(session.Resolve<IEnumerable<IFrameFilter>>()));
      // So do the step handlers that the session's steppers ask for.
      Assert.Contains(session.Resolve<IEnumerable<Mono.Debugging.Client.Steppers.IStepHandler<ICorThread, CorAfterStepState, CorStepContext>>>(), h => h is FrameFilterManager);
      // The value factory, which the async frames provider is injected with.
      Assert.IsType<Values.CorValueFactory>(session.Resolve<Mono.Debugging.MetadataLite.Services.IValueFactory<ICorValue>>());
      Assert.NotNull(session.Resolve<Mono.Debugging.Win32.CallStacks.Async.CorAsyncFramesProvider>());
    }

    [Fact]
    public void DesktopClrSessionIsTheSessionOfItsType()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, DesktopClrDebuggerType.Instance);

      var corSession = Assert.IsType<DesktopClrDebuggerSession>(session.Resolve<CorDebuggerSession>());
      Assert.False(corSession.IsNetCore);
      Assert.Same(session.Resolve<SosHost>(), corSession.SosHost);
    }

    [Fact]
    public void OnlyPrimitivesAreCreatedAsPrimitiveValues()
    {
      Assert.Throws<System.ArgumentException>(() => new Values.CorValueFactory().CreatePrimitive(null, null, "text"));
    }

    [Fact]
    public void EachEvaluationIsAnIntervalOfItsOwnFromItsStartToItsEnd()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var corSession = session.Resolve<CorDebuggerSession>();
      var provider = session.Resolve<Mono.Debugging.Win32.DebugTime.EvaluationIntervalsProvider>();
      var borders = new List<string>();
      var definition = new JetBrains.Lifetimes.LifetimeDefinition();
      provider.IntervalOpened.Advise(definition.Lifetime, b => borders.Add("open " + b.Id.Id));
      provider.IntervalClosed.Advise(definition.Lifetime, b => borders.Add("close " + b.Id.Id));
      provider.Start(definition.Lifetime);

      var first = new EvaluationInfo("a.Count");
      var second = new EvaluationInfo("b.ToString()");
      corSession.EvaluationInfos.Add(first);
      corSession.EvaluationInfos.Add(second);
      corSession.EvaluationInfos.Remove(first);
      corSession.EvaluationInfos.Remove(second);

      Assert.Equal(4, borders.Count);
      Assert.Equal(borders[0].Replace("open", "close"), borders[2]);
      Assert.Equal(borders[1].Replace("open", "close"), borders[3]);
      Assert.NotEqual(borders[0], borders[1]);
      definition.Terminate();
    }

    [Fact]
    public void ARuntimeEventOpensAStoppageIntervalAtTheEventsTime()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var provider = session.Resolve<Mono.Debugging.Win32.DebugTime.CorDebugStoppageIntervalsProvider>();
      var opened = new List<Mono.Debugging.DebugTime.Models.IntervalBorder>();
      var definition = new JetBrains.Lifetimes.LifetimeDefinition();
      provider.IntervalOpened.Advise(definition.Lifetime, opened.Add);
      provider.Start(definition.Lifetime);

      session.Resolve<Mono.Debugging.Win32.Threads.CorThreadsManager>().RuntimeEvent(12345);

      var border = Assert.Single(opened);
      Assert.Equal(Mono.Debugging.DebugTime.Models.DebugIntervalType.Stoppage, border.Id.Type);
      Assert.Equal(12345, border.Qpc);
      definition.Terminate();
    }

    [Fact]
    public void FunctionsAreDeOptimizedOnlyWhenAskedForAndOnAKnownRuntime()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var options = session.Resolve<DebuggerSessionOptions>();
      var deOptimizer = session.Resolve<Mono.Debugging.Win32.CorFunctionDeOptimizer.ICorFunctionDeOptimizer>();

      Assert.False(deOptimizer.IsDeOptimizationIsEnabled(1));
      options.EnableExternalSourceDebug = true;
      options.DeOptimizeMethodsOnStepInAndMethodsWithBreakpoints = true;
      // Asked for, but the domain's runtime (its core library) is not known: not supported.
      Assert.False(deOptimizer.IsDeOptimizationIsEnabled(1));
    }

    [Fact]
    public void OtherDebuggersGetNoneOfThem()
    {
      using var container = new ContainerBuilder().Build();
      using var session = BeginSession(container, DebuggerType.AnyDebugger);

      Assert.False(session.IsRegistered<IStackWalkerFactory>());
      Assert.False(session.IsRegistered<SosHost>());
    }
  }
}
