/*
 * Checks that DpaDebugInjector, in standalone mode with sampling enabled, writes break and
 * continue events with the debuggee's pid to the "JetBrains-DebuggerWorker" event source. It
 * writes them only after the session has started. A session with a fixed pid raises the debugger
 * events, and an in-process EventListener records each event's name and first payload value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using DPA.Core.DataCollector;
using JetBrains.Debugger.Worker;
using JetBrains.DPA.DebugInjector;
using JetBrains.Lifetimes;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;

namespace JetBrains.Debugger.DebugInjector.Tests
{
  public class DpaDebugInjectorTests
  {
    // A session of a debuggee that runs as the given process.
    private class Session : DebuggerSession<object>
    {
      /// <summary>
      /// The pid is fixed up front. The session's remaining members do nothing or return defaults.
      /// </summary>
      public Session(long pid) : base(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger("session"), new DebuggerSessionOptions()) => ProcessId = pid;
      public override DebugSymbolsKind SymbolsKind => default;
      public override bool IsMono => false;
      public override IThread ActiveThread => null;
      public override IEnumerable<IThread> GetThreads() => Array.Empty<IThread>();
      public override void SetEnableCustomNotification(bool enabled) { }
      public override void StepLine() { }
      public override int SetNextStatement(int ilOffset, bool checkOnly) => ilOffset;
      /// <summary>
      /// Makes the protected OnContinued reachable, so the test can raise a continue.
      /// </summary>
      public void Continue() => OnContinued();
    }

    private class Listener : EventListener
    {
      public readonly List<(string Name, long Pid)> Events = new();

      protected override void OnEventSourceCreated(EventSource source)
      {
        // Only this source is enabled, at Verbose, so events from other sources never reach
        // OnEventWritten.
        if (source.Name == "JetBrains-DebuggerWorker")
          EnableEvents(source, EventLevel.Verbose);
      }

      protected override void OnEventWritten(EventWrittenEventArgs e)
      {
        // The lock guards the list, as events may be written from any thread. The first payload
        // value is taken as the pid.
        lock (Events) Events.Add((e.EventName, Convert.ToInt64(e.Payload[0])));
      }
    }

    [Fact]
    public void WithSamplingOnEachBreakAndContinueOfTheDebuggeeIsMarked()
    {
      using var listener = new Listener();
      using var definition = new LifetimeDefinition();
      var session = new Session(4242);
      var options = new DebuggerWorkerOptions
      {
        DpaCollectorMode = DebuggerWorkerOptions.CollectorControllerMode.Standalone,
        DpaFlags = (int)CollectFlags.Sampling
      };
      new DpaDebugInjector(definition.Lifetime, session, options, JetBrains.Util.Logging.Logger.GetLogger("dpa")).Start();

      // This break comes before OnStarted, so it is not marked.
      session.OnTargetEvent(new TargetEventArgs(TargetEventType.TargetHitBreakpoint));
      session.OnStarted();
      session.OnTargetEvent(new TargetEventArgs(TargetEventType.TargetHitBreakpoint));
      session.Continue();
      // The thrown exception is also marked as DebuggerBreak. The expected sequence is therefore
      // break, continue, break, all for pid 4242.
      session.OnTargetEvent(new TargetEventArgs(TargetEventType.ExceptionThrown));

      // Nothing is marked before the debuggee is ready: its pid is not known yet.
      Assert.Equal(new[] { ("DebuggerBreak", 4242L), ("DebuggerContinue", 4242L), ("DebuggerBreak", 4242L) }, listener.Events.ToArray());
    }
  }
}
