/*
 * Checks that a method breakpoint with HitCountMode.EqualTo and HitCount 2 stops only on its
 * second hit. The thread answers 1 for its id and a call stack for every other member, and the
 * session gives default evaluation options.
 */
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Utils;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class BreakEventsTests
  {
    [Fact]
    public void ABreakpointWithAHitCountStopsOnlyOnTheHitThatMatchesIt()
    {
      var frame = Answers.Create<IStackFrame>(_ => null);
      var thread = Answers.Create<IThread>(name => name == "get_Id" ? 1L : Answers.Create<ICallStack>(_ => frame));
      var session = Answers.Create<IDebuggerSessionInternal>(name => name == "get_EvaluationOptions" ? new EvaluationOptions() : null);
      var breakpoint = new MethodBreakpoint(Lifetime.Eternal, "Ns.Type", "Method") { HitAction = HitAction.Break, HitCountMode = HitCountMode.EqualTo, HitCount = 2 };
      var info = new BreakEventInfo<object>(session, breakpoint);
      var logger = Logger.GetLogger<BreakEventsTests>();

      // A true result means the debuggee keeps running, and each call counts one more hit on the
      // same breakpoint. Hit 1 is below 2 and continues, hit 2 equals 2 and stops, and hit 3 is
      // past 2 and continues again.
      Assert.True(breakpoint.ShouldContinueOnBreakpoint(thread, info, session, null, logger));
      Assert.False(breakpoint.ShouldContinueOnBreakpoint(thread, info, session, null, logger));
      Assert.True(breakpoint.ShouldContinueOnBreakpoint(thread, info, session, null, logger));
    }
  }
}
