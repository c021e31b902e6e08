using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CorDebugThreadTools;

namespace Mono.Debugging.Win32.Tests
{
  public class SessionComponentsTests
  {
    private static ILifetimeScope BeginSession(IContainer container, DebuggerType debuggerType) =>
      container.BeginLifetimeScope(builder =>
        builder.RegisterModule(new SessionComponentsModule(debuggerType, new HashSet<Assembly> { typeof(CorDebuggerSession).Assembly })));

    [Fact]
    public void CoreClrSessionCreatesTheEngineComponents()
    {
      using var container = new ContainerBuilder().Build();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);

      var factory = session.Resolve<IStackWalkerFactory>();
      Assert.IsType<CorLiveStackWalker>(factory.CreateStackWalker(StackWalkerType.Live));
      Assert.IsType<CorDumpStackWalker>(factory.CreateStackWalker(StackWalkerType.Dump));
      Assert.Same(factory, session.Resolve<IStackWalkerFactory>());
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
