// Builds the debugger worker's container as the IDE's worker does: global components of the marked assemblies, then one scope per session.
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Autofac.AssembliesProviders;

namespace Host.Debugger
{
  public static class DebuggerContainer
  {
    /// <summary>The marked assemblies reached from the host's own.</summary>
    public static ISet<Assembly> FindAssemblies() =>
      new MarkedAssembliesProvider(typeof(DebuggerContainer).Assembly, Logger.GetLogger(typeof(DebuggerContainer))).GetAssemblies();

    public static IContainer Build(ISet<Assembly> assemblies)
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule(new JetLifetimeModule());
      builder.RegisterModule(JetLoggingModule.Instance);
      builder.RegisterModule(new GlobalComponentsModule(assemblies));
      return builder.Build();
    }

    public static ILifetimeScope BeginSession(IContainer container, ISet<Assembly> assemblies, DebuggerType debuggerType,
      System.Action<ContainerBuilder> registerEngine = null) =>
      container.BeginLifetimeScope("session", builder =>
      {
        builder.RegisterModule(new SessionComponentsModule(debuggerType, assemblies));
        registerEngine?.Invoke(builder);
      });
  }
}
