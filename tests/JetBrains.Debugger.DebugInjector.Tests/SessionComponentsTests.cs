/*
 * Builds a debugger container and begins a CoreCLR session with worker options registered,
 * scanning the assembly that holds EtwDebuggerStoppageIntervalsProvider. It then checks that the
 * session's resolved interval providers include that provider.
 */
using System.Collections.Generic;
using Autofac;
using JetBrains.Debugger.Worker;
using Mono.Debugging.Client;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.Tests;

namespace JetBrains.Debugger.DebugInjector.Tests
{
  public class SessionComponentsTests
  {
    [Fact]
    public void ACoreClrSessionGetsTheStopIntervalsProvider()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = SessionSetUp.BeginSession(container, GenericCoreClrDebuggerType.Instance,
        b => b.RegisterInstance(new DebuggerWorkerOptions()).As<IDebuggerWorkerOptions>(), typeof(EtwDebuggerStoppageIntervalsProvider).Assembly);

      Assert.Contains(session.Resolve<IEnumerable<IDebugIntervalsProvider>>(), p => p is EtwDebuggerStoppageIntervalsProvider);
    }
  }
}
