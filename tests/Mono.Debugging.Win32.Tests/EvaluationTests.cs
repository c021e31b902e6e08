using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Debugger.Common;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.RuntimeInvocation;

namespace Mono.Debugging.Win32.Tests
{
  public class EvaluationTests
  {
    private class WorkerServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider
    {
    }

    private static ILifetimeScope BeginCoreClrSession(IContainer container) =>
      container.BeginLifetimeScope(builder =>
      {
        builder.RegisterModule(new SessionComponentsModule(GenericCoreClrDebuggerType.Instance, new HashSet<Assembly> { typeof(CorDebuggerSession).Assembly }));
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
    public void MethodCallsOfTheValueRolesRunThroughTheSessionsRuntimeInvocator()
    {
      using var container = BuildContainer();
      using var session = BeginCoreClrSession(container);

      var invocator = Assert.IsType<CorRuntimeInvocator>(session.Resolve<IMetadataLiteInvocator<ICorValue>>());
      Assert.Same(session.Resolve<CorDebuggerSession>(), invocator.Session);
    }

    [Fact]
    public void NoCallRunsWhenTheOptionsForbidRunningDebuggeeCode()
    {
      using var container = BuildContainer();
      using var session = BeginCoreClrSession(container);
      var corSession = session.Resolve<CorDebuggerSession>();
      var options = new PresentationOptions { AllowTargetInvoke = false };

      var call = new CorNewStringCall(corSession, "text", null, options, null);

      Assert.Throws<TargetInvokeDisabledException>(() => corSession.RuntimeInvoke(null, call, options));
      Assert.False(corSession.IsEvaluating);
      Assert.Empty(corSession.GetSinks());
    }
  }
}
