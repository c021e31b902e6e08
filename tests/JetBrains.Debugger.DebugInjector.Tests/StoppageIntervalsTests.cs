/*
 * Feeds debugger IPC start and stop events to EtwDebuggerStoppageIntervalsProvider through its
 * non-public ProcessEvent, called by reflection. Each event is stamped a set number of
 * milliseconds before it is handed over. The test collects the opened and closed borders from the
 * provider's signals. It then checks how ends are paired with starts, what each border carries,
 * and the delay the provider reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Debugger.Common.ManagedSymbols;
using JetBrains.Debugger.Worker;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.DebugTime.Models;

namespace JetBrains.Debugger.DebugInjector.Tests
{
  public class StoppageIntervalsTests
  {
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
    public void DebuggerStartAndEndEventsGiveStopIntervalsAndTheirDelaysNinetiethPercentile()
    {
      var provider = new EtwDebuggerStoppageIntervalsProvider(new Session(), new DebuggerWorkerOptions());
      var opened = new List<IntervalBorder>();
      var closed = new List<IntervalBorder>();
      provider.IntervalOpened.Advise(Lifetime.Eternal, opened.Add);
      provider.IntervalClosed.Advise(Lifetime.Eternal, closed.Add);
      // The reader's thread hands each event to the provider as it arrives.
      var process = typeof(EtwDebuggerStoppageIntervalsProvider).GetMethod("ProcessEvent", BindingFlags.Instance | BindingFlags.NonPublic)!;
      // The events arrive 1 to 100 ms (in mixed order) after the runtime stamped them.
      var arrived = 0;
      ulong Arrive(EventId type, uint thread, Guid activity)
      {
        // The nth event is stamped (n*37 % 100 + 1) ms before now: n=0 gives 1 ms, n=1 gives 38,
        // n=2 gives 75, n=3 gives 12. Since 37 and 100 share no factor, the 100 events cover each
        // delay from 1 to 100 ms exactly once.
        var qpc = (ulong) (Stopwatch.GetTimestamp() - (arrived++ * 37 % 100 + 1) * Stopwatch.Frequency / 1000);
        process.Invoke(provider, new object[] { new DebuggerEvent(qpc, type, thread, activity) });
        return qpc;
      }
      // With no events yet, the delay is zero.
      Assert.Equal(TimeSpan.Zero, provider.GetDelay());

      var activity = Guid.NewGuid();
      // Thread 7 starts with no activity, and thread 8 starts under the activity. The end on
      // thread 9 carries the activity, so it closes thread 8's start. The end on thread 7 has no
      // activity and closes thread 7's start.
      var firstStart = Arrive(EventId.DebugIPCEvent_StartId23, 7, Guid.Empty);
      Arrive(EventId.DebugIPCEvent_StartId23, 8, activity);
      Arrive(EventId.DebugIPCEvent_StopId24, 9, activity);
      Arrive(EventId.DebugIPCEvent_StopId24, 7, Guid.Empty);
      // i runs from 4 to 99: 96 events alternating start and stop on thread 20, so 48 of each.
      // With the four above, that makes 50 opened and 50 closed.
      for (var i = 4; i < 100; i++)
        Arrive(i % 2 == 0 ? EventId.DebugIPCEvent_StartId23 : EventId.DebugIPCEvent_StopId24, 20, Guid.Empty);

      Assert.Equal(50, opened.Count);
      Assert.Equal(50, closed.Count);
      // An end closes the start of its activity, or without one, of its thread.
      Assert.Equal(opened[1].Id.Id, closed[0].Id.Id);
      Assert.Equal(activity, closed[0].Id.Id);
      Assert.Equal(opened[0].Id.Id, closed[1].Id.Id);
      Assert.NotEqual(opened[0].Id.Id, opened[1].Id.Id);
      Assert.All(opened, border => Assert.Equal(DebugIntervalType.StoppageEtw, border.Id.Type));
      // The border carries the runtime's stamp, not the time the event arrived.
      Assert.Equal((long) firstStart, opened[0].Qpc);
      // The 100 delays cover 1 to 100 ms, so their 90th percentile is about 90 ms. The range
      // leaves room for the time the test itself takes.
      Assert.InRange(provider.GetDelay().TotalMilliseconds, 85, 96);
    }
  }
}
