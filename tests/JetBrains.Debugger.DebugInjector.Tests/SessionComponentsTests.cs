using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Debugger.Common;
using JetBrains.Debugger.Worker;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.Win32;

namespace JetBrains.Debugger.DebugInjector.Tests
{
  public class SessionComponentsTests
  {
    /// <summary>The services the debugger worker hands into each session.</summary>
    private class WorkerServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider
    {
    }

    [Fact]
    public void ACoreClrSessionGetsTheStopIntervalsProvider()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule(new JetLifetimeModule());
      builder.RegisterModule(JetLoggingModule.Instance);
      using var container = builder.Build();
      var assemblies = new HashSet<Assembly> { typeof(CorDebuggerSession).Assembly, typeof(EtwDebuggerStoppageIntervalsProvider).Assembly };
      using var session = container.BeginLifetimeScope(b =>
      {
        b.RegisterModule(new SessionComponentsModule(GenericCoreClrDebuggerType.Instance, assemblies));
        b.RegisterType<WorkerServices>().AsImplementedInterfaces();
        b.RegisterInstance(new DebuggerSessionOptions());
        b.RegisterInstance(new DebuggerWorkerOptions()).As<IDebuggerWorkerOptions>();
        // What the host gets from the core's assembly.
        b.RegisterGeneric(typeof(Mono.Debugging.Backend.ObjectId.ObjectIdManager<>)).As(typeof(Mono.Debugging.Backend.ObjectId.IObjectIdManager<>)).InstancePerLifetimeScope();
        b.RegisterType<HeuristicPathResolver>().AsSelf().InstancePerLifetimeScope();
      });

      Assert.Contains(session.Resolve<IEnumerable<IDebugIntervalsProvider>>(), p => p is EtwDebuggerStoppageIntervalsProvider);
    }
  }
}
