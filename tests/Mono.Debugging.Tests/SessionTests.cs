/*
 * Drives a session, a breakpoints manager, a task queue and a threads manager through small engine
 * subclasses. Session has no threads, and Continue exposes OnContinued. Engine binds catchpoints
 * by exception name and fails every method breakpoint. Threads has two fixed threads and records
 * which continue path runs. Other tests cover cached values tied to the debuggee timestamp and the
 * parsing of compiler-generated names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Debugger.Common.ManagedSymbols;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Threading;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Tests
{
  public class SessionTests
  {
    // An engine's session with nothing of its own.
    private class Session : DebuggerSession<object>
    {
      public Session() : base(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger("session"), new DebuggerSessionOptions()) { }
      public override DebugSymbolsKind SymbolsKind => default;
      public override bool IsMono => false;
      public override IThread ActiveThread => null;
      public override IEnumerable<IThread> GetThreads() => Array.Empty<IThread>();
      public override void SetEnableCustomNotification(bool enabled) { }
      public override void StepLine() { }
      public override int SetNextStatement(int ilOffset, bool checkOnly) => ilOffset;
      /// <summary>
      /// Exposes the protected OnContinued, so a test can resume the debuggee between target
      /// events.
      /// </summary>
      public void Continue() => OnContinued();
    }

    [Fact]
    public void EachChangeOfTheDebuggeesStateReachesItsOwnEvent()
    {
      var session = new Session();
      var seen = new List<string>();
      session.TargetReady += (_, _) => seen.Add("ready");
      session.TargetStopped += (_, a) => seen.Add("stopped " + a.Type);
      session.TargetHitBreakpoint += (_, _) => seen.Add("breakpoint");
      session.TargetExceptionThrown += (_, a) => seen.Add("exception " + a.Type);
      session.BeforeTargetStart += (_, _) => seen.Add("start");
      session.TargetExited += (_, _) => seen.Add("exited");

      // Each call reaches exactly one typed event. OnStarted raises TargetReady, a breakpoint hit
      // raises only TargetHitBreakpoint, and resuming raises BeforeTargetStart.
      session.OnStarted();
      session.OnTargetEvent(new TargetEventArgs(TargetEventType.TargetHitBreakpoint));
      session.Continue();
      // An interrupt goes to TargetStopped and an unhandled exception to TargetExceptionThrown,
      // each carrying its event type in the text recorded.
      session.OnTargetEvent(new TargetEventArgs(TargetEventType.TargetInterrupted));
      session.OnTargetEvent(new TargetEventArgs(TargetEventType.UnhandledException));
      session.OnTargetEvent(new TargetExitedEventArgs(0));

      Assert.Equal(new[] { "ready", "breakpoint", "start", "stopped TargetInterrupted", "exception UnhandledException", "exited" }, seen);
      Assert.False(session.AttachedToProcess);
      // After this sequence, with its single continue, the test expects a DebuggeeTimestamp of 1.
      Assert.Equal(1, session.DebuggeeTimestamp);
    }

    [Fact]
    public void ValuesCachedWhileStoppedAreMadeAgainAfterTheDebuggeeRanAndAnExitIsReported()
    {
      var session = new Session();
      var computed = 0;
      // The factory runs on the first read and is cached while the timestamp stays put, so reads
      // give 1, then 1, then 2 after the increment.
      var value = session.CreateTimestampedValue(() => ++computed);
      Assert.Equal(1, value.Value);
      Assert.Equal(1, value.Value);
      session.IncrementDebuggeeTimestamp();
      Assert.Equal(2, value.Value);

      TargetEventArgs reported = null;
      session.TargetEvent += (_, args) => reported = args;
      // Exit code 3 reaches the general TargetEvent as TargetExitedEventArgs and sets HasExited.
      session.OnTargetEvent(new TargetExitedEventArgs(3));
      Assert.True(session.HasExited);
      Assert.Equal(3, ((TargetExitedEventArgs) reported).ExitCode);
    }

    [Fact]
    public void CompilerGeneratedNamesGiveTheUsersNames()
    {
      // The name between the angle brackets is the local, and the number after "__" is its scope,
      // so "<count>5__2" gives count and 2.
      Assert.True("<count>5__2".GetHoistedLocalFieldInfo(out var local, out var scope));
      Assert.Equal(("count", 2), (local, scope));
      Assert.True("<count>__0".GetHoistedLocalFieldInfoMcsStyle(out var mcsLocal));
      Assert.Equal("count", mcsLocal);
      // A field named "<logger>P" gives the primary constructor parameter logger; a plain name
      // without brackets gives nothing.
      Assert.True(DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName("<logger>P", out var parameter));
      Assert.Equal("logger", parameter);
      Assert.False(DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName("logger", out _));
      Assert.False("count".GetHoistedLocalFieldInfo(out _, out _));
      // A plain identifier can be a captured argument, but the compiler's "<>4__this" cannot.
      Assert.True(DotNetCompilerNamingUtil.CanBeCapturedArgumentName("count"));
      Assert.False(DotNetCompilerNamingUtil.CanBeCapturedArgumentName("<>4__this"));
    }
  
    /// <summary>
    /// Equality is by reference, and the binding matches no module, so it is found only through its
    /// DebuggerBreakEvent.
    /// </summary>
    private class Binding : IBindingBreakEvent<string>
    {
      public IDebuggerBreakEvent DebuggerBreakEvent { get; init; }
      public bool IsInternalBreakEvent => false;
      public bool Enabled { get; set; }
      public bool Equals(IBindingBreakEvent<string> other) => ReferenceEquals(this, other);
      public bool ModuleEquals(string module) => false;
    }

    // An engine that binds catchpoints by exception name and finds no types for method breakpoints.
    private class Engine(IDebuggerSessionInternal session)
      : BreakpointsManager<string, string, string, string>(JetBrains.Util.Logging.Logger.GetLogger("breakpoints"), Lifetime.Eternal, null, session, null)
    {
      /// <summary>
      /// Binds every catchpoint at once under a break event keyed by its exception name. The test
      /// finds the catchpoint again through a fresh DebuggerBreakEvent with the same name.
      /// </summary>
      protected override InsertionResult<string>[] InsertCatchpoint(Catchpoint catchpoint) =>
        new InsertionResult<string>(new Binding { DebuggerBreakEvent = new DebuggerBreakEvent<string>(catchpoint.ExceptionName) }).WrapInArray();
      /// <summary>
      /// Every method breakpoint fails to bind, and this text becomes the breakpoint's
      /// StatusMessage.
      /// </summary>
      protected override InsertionResult<string>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint) =>
        new InsertionResult<string>("Didn't find loaded types").WrapInArray();
      /// <summary>
      /// Throwing here makes any call of the per-module overloads fail the tests that use this
      /// engine.
      /// </summary>
      protected override InsertionResult<string>[] InsertBreakpoint(LineBreakpoint breakpoint, IManagedSymbolMethod method, IManagedSequencePoint sequencePoint, IModuleInfo<string> moduleInfo) => throw new NotSupportedException();
      protected override InsertionResult<string>[] InsertCatchpoint(Catchpoint catchpoint, string type, IModuleInfo<string> moduleInfo) => throw new NotSupportedException();
      protected override InsertionResult<string>[] InsertCatchpoint(Catchpoint catchpoint, IModuleInfo<string> moduleInfo) => throw new NotSupportedException();
      protected override InsertionResult<string>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint, IModuleInfo<string> moduleInfo) => throw new NotSupportedException();
    }

    [Fact]
    public void ABoundBreakEventIsFoundByItsRequestAndUnboundOnRemoval()
    {
      var breakpoints = new Engine(new Session());
      var catchpoint = new Catchpoint(Lifetime.Eternal, "System.Exception", true, true, true, true, true, true);
      var info = breakpoints.Add(catchpoint);
      // The catchpoint binds right away, and its single binding starts enabled.
      Assert.Equal(BreakEventStatus.Bound, info.Status);
      Assert.Same(catchpoint, breakpoints.TryGetBreakEvent(new DebuggerBreakEvent<string>("System.Exception")));
      var binding = info.BindingBreakEvents.Single();
      Assert.True(binding.Enabled);

      var method = breakpoints.Add(new MethodBreakpoint(Lifetime.Eternal, "App.Program", "Main"));
      Assert.Equal((BreakEventStatus.NotBound, "Didn't find loaded types"), (method.Status, method.StatusMessage));

      // Removal disables the binding and drops it from the lookup by break event.
      breakpoints.Remove(catchpoint);
      Assert.False(binding.Enabled);
      Assert.Null(breakpoints.TryGetBreakEvent(new DebuggerBreakEvent<string>("System.Exception")));
    }
  
    [Fact]
    public void TasksQueuedFromAnotherThreadRunOnTheMainThreadWhilePumping()
    {
      var tasks = new QueuedTasks(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger("queue"));
      var ranOn = -1;
      // The action is queued from a pool thread but runs only while this thread pumps, which the
      // recorded thread id confirms.
      Task.Run(() => tasks.QueueRuntimeEventToMainThread("event", () => ranOn = Environment.CurrentManagedThreadId));
      // Pump returns false once its condition holds; here that happens after the queued event ran,
      // well inside the 10 second limit.
      Assert.False(tasks.Pump(() => ranOn != -1, TimeSpan.FromSeconds(10)));
      Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
      // A condition that never holds runs out the 100 ms, and Pump then returns true.
      Assert.True(tasks.Pump(() => false, TimeSpan.FromMilliseconds(100)));
      Exception offMainThread = null;
      // Pumping from another thread throws ThreadStateException, which is caught there and checked
      // after Join.
      var other = new Thread(() => { try { tasks.Pump(() => true, TimeSpan.Zero); } catch (Exception e) { offMainThread = e; } });
      other.Start();
      other.Join();
      Assert.IsType<ThreadStateException>(offMainThread);
    }
  
    // An engine with threads "a" (id 1) and "b" (id 2) that records how it was continued.
    private class Threads : ThreadsManager<string>, IContinueHandler
    {
      public readonly List<string> Calls = new List<string>();
      public bool Intercept;
      /// <summary>
      /// Registers itself as the only continue handler, so the Intercept field decides whether a
      /// continue is taken over.
      /// </summary>
      public Threads(IDebuggerSession session) : base(new Shims(), session) => ContinueHandlers = new IContinueHandler[] { this };
      public bool InterceptContinue() => Intercept;
      protected override IReadOnlyList<string> GetEngineThreads() => new[] { "a", "b" };
      protected override void Continue() => Calls.Add("continue");
      protected override void ContinueAllThreads() => Calls.Add("all");
      protected override void ContinueSingleThread(IThread<string> threadToResume) => Calls.Add("single " + threadToResume.Thread);
      public override void Pause() { }
      public override void SetOtherThreadsToRunState(string thread) { }
      public override bool IsThreadSuspended(string thread) => true;
      public override ThreadState GetThreadState(string thread) => ThreadState.Suspended;
      public override bool IsFrozen(IThread<string> thread) => false;
      public override void SetFrozen(IThread<string> thread, bool isFrozen) { }
      public override bool CanFreezeThreads() => false;

      private class Shims : IThreadShimsFactory<string>
      {
        /// <summary>
        /// Thread "a" gets physical id 1 and any other thread id 2; SetActiveThread looks threads
        /// up by this id.
        /// </summary>
        public IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<string> thread) => new Adapter(thread.Thread == "a" ? 1 : 2);
        public ICallStack CreateCallStack(IThread<string> thread) => null;
      }

      private class Adapter(long id) : IThreadPhysicalAdapter
      {
        public long GetId() => id;
        public int? GetManagedId() => (int) id;
        public string GetName() => null;
        public bool HasActiveException => false;
        public IValueReference GetActiveExceptionReference() => null;
      }
    }

    [Fact]
    public void ContinuingFollowsTheActiveThreadUnlessAHandlerTakesItOver()
    {
      var threads = new Threads(new Session());
      threads.SetActiveThread(2);
      Assert.Equal("b", threads.ActiveThread.Thread);
      // With no active thread to follow yet, the first continue takes the plain path and records
      // "continue".
      Assert.Null(threads.GetThreadToFollow());
      threads.ContinueWithTimeStamp();
      // Ignoring breakpoints on other threads makes the active thread, id 2, the one to follow, so
      // the next continue records "single b".
      threads.SetIgnoreBreakpointsOnOtherThreads(true);
      Assert.Equal(2, threads.GetThreadToFollow().Id);
      threads.ContinueWithTimeStamp();
      // A handler that intercepts takes over the continue, so the third call records nothing.
      threads.Intercept = true;
      threads.ContinueWithTimeStamp();
      Assert.Equal(new[] { "continue", "single b" }, threads.Calls);
    }
  }
}
