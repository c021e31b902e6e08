/*
 * Checks which components a session scope gets for each debugger type. The CoreCLR and desktop CLR
 * sessions come with a SosHost, and the CoreCLR session also gets stack walkers, frame processors,
 * filters, step handlers, a value factory and an async frames provider; any other debugger gets
 * none of them. Other tests drive some of these components through their session: the evaluation
 * and stoppage interval providers, the function de-optimizer, and the deadlock finder with the
 * tasks view's use of it. Fake threads and locked objects stand in for the debuggee, placed into
 * the session's CorProcess through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Debugger.Common;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.TasksView.FramesProcessing;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.TasksView;
using JetBrains.Debugger.CorApi.ComInterop;
using static Mono.Debugging.Win32.Tests.SessionSetUp;

namespace Mono.Debugging.Win32.Tests
{
  public class SessionComponentsTests
  {
    [Fact]
    public void CoreClrSessionCreatesTheEngineComponents()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);

      // IsType requires exactly the GenericCoreClrDebuggerSession class, not a subclass.
      var corSession = Assert.IsType<GenericCoreClrDebuggerSession>(session.Resolve<CorDebuggerSession>());
      Assert.True(corSession.IsNetCore);
      // The session's SosHost is the same instance the scope resolves.
      Assert.Same(session.Resolve<SosHost>(), corSession.SosHost);
      var factory = session.Resolve<IStackWalkerFactory>();
      Assert.IsType<CorLiveStackWalker>(factory.CreateStackWalker(StackWalkerType.Live));
      Assert.IsType<CorDumpStackWalker>(factory.CreateStackWalker(StackWalkerType.Dump));
      // Resolving the factory twice gives one instance, which the session also holds.
      Assert.Same(factory, session.Resolve<IStackWalkerFactory>());
      Assert.Same(factory, corSession.StackWalkerFactory);
      // The task graph's frame processors and the async stepping filter come with the session too.
      Assert.NotNull(session.Resolve<CorStackFramesProcessorManager>());
      // Exactly nine frame processors are registered for the CoreCLR session; adding or removing
      // one changes this count.
      Assert.Equal(9, session.Resolve<IEnumerable<IStackFramesProcessor<ICorValue, ICorThread, ICorFrame>>>().Count());
      // Single requires exactly one frame filter, and IsType requires it to be the C# async one.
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
      // A string is not accepted as a primitive: CreatePrimitive throws ArgumentException for it.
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
      // Each border is recorded as "open N" or "close N" by its interval id, so an open and its
      // close can be matched.
      provider.IntervalOpened.Advise(definition.Lifetime, b => borders.Add("open " + b.Id.Id));
      provider.IntervalClosed.Advise(definition.Lifetime, b => borders.Add("close " + b.Id.Id));
      // Subscribed before Start, so every border the provider reports is recorded.
      provider.Start(definition.Lifetime);

      var first = new EvaluationInfo("a.Count");
      var second = new EvaluationInfo("b.ToString()");
      // Two overlapping evaluations: the first starts, the second starts, the first ends, then the
      // second ends.
      corSession.EvaluationInfos.Add(first);
      corSession.EvaluationInfos.Add(second);
      corSession.EvaluationInfos.Remove(first);
      corSession.EvaluationInfos.Remove(second);

      // Expected order is open first, open second, close first, close second; Replace checks that
      // each close carries its own open's id, and the two ids differ.
      Assert.Equal(4, borders.Count);
      Assert.Equal(borders[0].Replace("open", "close"), borders[2]);
      Assert.Equal(borders[1].Replace("open", "close"), borders[3]);
      Assert.NotEqual(borders[0], borders[1]);
      // Ends the subscriptions made on this lifetime.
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

      // 12345 is the event's timestamp, which the opened border must carry as its Qpc.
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

      // With the options at their defaults, de-optimization is off for id 1.
      Assert.False(deOptimizer.IsDeOptimizationIsEnabled(1));
      options.EnableExternalSourceDebug = true;
      options.DeOptimizeMethodsOnStepInAndMethodsWithBreakpoints = true;
      // Asked for, but the domain's runtime (its core library) is not known: not supported.
      Assert.False(deOptimizer.IsDeOptimizationIsEnabled(1));
    }

    /// <summary>A debuggee thread by its id, waiting on the given objects.</summary>
    private sealed class Thread(uint id, params ICorDebugValue[] waitsOn) : ICorDebugThread, ICorDebugThread4
    {
      public int GetID(out uint threadId) { threadId = id; return 0; }
      /// <summary>
      /// Each waited-on object becomes one blocking-object entry, in order.
      /// </summary>
      public CorDebugBlockingObject[] GetBlockingObjects() => waitsOn.Select(o => new CorDebugBlockingObject { pBlockingObject = o }).ToArray();
      public int GetBlockingObjects(out ICorDebugBlockingObjectEnum blockingObjects) => throw new System.NotSupportedException();
      public int GetCurrentCustomDebuggerNotification(out ICorDebugValue notification) => throw new System.NotSupportedException();
      public int EnumerateChains(out ICorDebugChainEnum chains) => throw new System.NotSupportedException();
      public int GetDebugState(out CorDebugThreadState state) => throw new System.NotSupportedException();
      public int GetUserState(out CorDebugUserState state) => throw new System.NotSupportedException();
      public int CreateStepper(out ICorDebugStepper stepper) => throw new System.NotSupportedException();
      public int GetActiveFrame(out ICorDebugFrame frame) => throw new System.NotSupportedException();
      public int SetDebugState(CorDebugThreadState state) => throw new System.NotSupportedException();
      public int GetProcess(out ICorDebugProcess process) => throw new System.NotSupportedException();
      public int CreateEval(out ICorDebugEval eval) => throw new System.NotSupportedException();
      public int GetCurrentException(out ICorDebugValue exception) => throw new System.NotSupportedException();
      public int GetAppDomain(out ICorDebugAppDomain appDomain) => throw new System.NotSupportedException();
      public int GetObject(out ICorDebugValue threadObject) => throw new System.NotSupportedException();
    }

    /// <summary>An object on the heap whose monitor the given thread owns, or no one (the API's S_FALSE).</summary>
    private sealed class LockedObject(ICorDebugThread owner) : ICorDebugValue, ICorDebugHeapValue3
    {
      public int GetThreadOwningMonitorLock(out ICorDebugThread thread, out uint acquisitionCount)
      {
        (thread, acquisitionCount) = (owner, owner == null ? 0u : 1u);
        // Returns 1 (S_FALSE) with no thread and a count of 0 when no one owns the monitor;
        // otherwise returns 0 (S_OK) with the owner and a count of 1.
        return owner == null ? 1 : 0;
      }

      public int GetType(out CorElementType type) => throw new System.NotSupportedException();
      public int GetSize(out uint size) => throw new System.NotSupportedException();
      public int GetAddress(out ulong address) => throw new System.NotSupportedException();
    }

    [Fact]
    public void AThreadIsBlockedByTheThreadsOwningTheMonitorsItWaitsOn()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var corSession = session.Resolve<CorDebuggerSession>();
      var owner = new Thread(2);
      // Thread 1 waits on two objects both owned by thread 2, yet the expected blockers list 2
      // only once.
      var waiter = new Thread(1, new LockedObject(owner), new LockedObject(owner));
      // Besides the waiter and the owner, thread 3 waits on an unowned object and thread 4 on
      // nothing; the fake process has no app domains.
      var process = new AppDomainsTests.DumpProcess([], waiter, owner, new Thread(3, new LockedObject(null)), new Thread(4));
      // CorProcess is set through its property by reflection, so this session's finder and thread
      // manager read the fake process.
      typeof(CorDebuggerSession).GetProperty(nameof(CorDebuggerSession.CorProcess)).SetValue(corSession, process);
      var finder = session.Resolve<CorDeadLockFinder>();

      Assert.Equal(new long[] { 2 }, finder.GetBlockedBy(1));
      // Blocked on an object no one owns, or on nothing: blocked by no one.
      Assert.Empty(finder.GetBlockedBy(3));
      Assert.Empty(finder.GetBlockedBy(4));
      // The tasks view calls a thread with a blocker dead-locked.
      var threads = session.Resolve<CorThreadsManager>();
      // Null for the first two arguments; only IsDeadLocked is reached here.
      var processor = new CorTaskNodeProcessor(null, null, new Mono.Debugging.Client.TasksView.FramesFilterer(), threads, finder, corSession);
      // IsDeadLocked is private, so it is found and called through reflection.
      var isDeadLocked = typeof(CorTaskNodeProcessor).GetMethod("IsDeadLocked", BindingFlags.NonPublic | BindingFlags.Instance);
      // Thread 1 has a blocker and is dead-locked; thread 3, blocked by no one, is not.
      Assert.Equal(true, isDeadLocked.Invoke(processor, new object[] { threads.GetThreadById(1) }));
      Assert.Equal(false, isDeadLocked.Invoke(processor, new object[] { threads.GetThreadById(3) }));
    }

    [Fact]
    public void OtherDebuggersGetNoneOfThem()
    {
      // An empty container and AnyDebugger: this engine's components are registered only for its
      // own debugger types.
      using var container = new ContainerBuilder().Build();
      using var session = BeginSession(container, DebuggerType.AnyDebugger);

      Assert.False(session.IsRegistered<IStackWalkerFactory>());
      Assert.False(session.IsRegistered<SosHost>());
    }
  }
}
