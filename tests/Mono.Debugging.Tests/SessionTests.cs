using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Lifetimes;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Evaluation;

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
    }

    [Fact]
    public void ValuesCachedWhileStoppedAreMadeAgainAfterTheDebuggeeRanAndAnExitIsReported()
    {
      var session = new Session();
      var computed = 0;
      var value = session.CreateTimestampedValue(() => ++computed);
      Assert.Equal(1, value.Value);
      Assert.Equal(1, value.Value);
      session.IncrementDebuggeeTimestamp();
      Assert.Equal(2, value.Value);

      TargetEventArgs reported = null;
      session.TargetEvent += (_, args) => reported = args;
      session.OnTargetEvent(new TargetExitedEventArgs(3));
      Assert.True(session.HasExited);
      Assert.Equal(3, ((TargetExitedEventArgs) reported).ExitCode);
    }

    [Fact]
    public void CompilerGeneratedNamesGiveTheUsersNames()
    {
      Assert.True("<count>5__2".GetHoistedLocalFieldInfo(out var local, out var scope));
      Assert.Equal(("count", 2), (local, scope));
      Assert.True("<count>__0".GetHoistedLocalFieldInfoMcsStyle(out var mcsLocal));
      Assert.Equal("count", mcsLocal);
      Assert.True(DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName("<logger>P", out var parameter));
      Assert.Equal("logger", parameter);
      Assert.False(DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName("logger", out _));
      Assert.False("count".GetHoistedLocalFieldInfo(out _, out _));
      Assert.True(DotNetCompilerNamingUtil.CanBeCapturedArgumentName("count"));
      Assert.False(DotNetCompilerNamingUtil.CanBeCapturedArgumentName("<>4__this"));
    }
  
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
      protected override InsertionResult<string>[] InsertCatchpoint(Catchpoint catchpoint) =>
        new InsertionResult<string>(new Binding { DebuggerBreakEvent = new DebuggerBreakEvent<string>(catchpoint.ExceptionName) }).WrapInArray();
      protected override InsertionResult<string>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint) =>
        new InsertionResult<string>("Didn't find loaded types").WrapInArray();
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
      Assert.Equal(BreakEventStatus.Bound, info.Status);
      Assert.Same(catchpoint, breakpoints.TryGetBreakEvent(new DebuggerBreakEvent<string>("System.Exception")));
      var binding = info.BindingBreakEvents.Single();
      Assert.True(binding.Enabled);

      var method = breakpoints.Add(new MethodBreakpoint(Lifetime.Eternal, "App.Program", "Main"));
      Assert.Equal((BreakEventStatus.NotBound, "Didn't find loaded types"), (method.Status, method.StatusMessage));

      breakpoints.Remove(catchpoint);
      Assert.False(binding.Enabled);
      Assert.Null(breakpoints.TryGetBreakEvent(new DebuggerBreakEvent<string>("System.Exception")));
    }
  }
}
