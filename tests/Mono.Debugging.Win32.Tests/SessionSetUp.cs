/*
 * Builds a root Autofac container with the lifetime and logging modules, then opens one child
 * scope per debug session on it. The session scope registers the components found in the given
 * engine assemblies plus the assembly of CorDebuggerSession, a per-scope object id manager for
 * each type, a path resolver, the worker services and default session options. The optional
 * callback runs last, so a test can add to or replace these registrations.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Debugger.Common;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.ObjectId;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.Tests
{
  /// <summary>A session as the debugger worker begins one: the engines' components, the core's that the host gets from its assembly, the worker's services.</summary>
  internal static class SessionSetUp
  {
    /// <summary>
    /// Has no body, so each of the three provider interfaces resolves to this one empty type
    /// through AsImplementedInterfaces.
    /// </summary>
    private class WorkerServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider
    {
    }

    public static IContainer BuildContainer()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule(new JetLifetimeModule());
      builder.RegisterModule(JetLoggingModule.Instance);
      return builder.Build();
    }

    public static ILifetimeScope BeginSession(IContainer container, DebuggerType debuggerType, Action<ContainerBuilder> register = null,
      params Assembly[] engines) =>
      container.BeginLifetimeScope(builder =>
      {
        // The set always holds the CorDebuggerSession assembly, even when no engines are passed,
        // and an engine that repeats it is counted once.
        builder.RegisterModule(new SessionComponentsModule(debuggerType, new HashSet<Assembly>(engines) { typeof(CorDebuggerSession).Assembly }));
        builder.RegisterGeneric(typeof(ObjectIdManager<>)).As(typeof(IObjectIdManager<>)).InstancePerLifetimeScope();
        builder.RegisterType<HeuristicPathResolver>().AsSelf().InstancePerLifetimeScope();
        builder.RegisterType<WorkerServices>().AsImplementedInterfaces();
        builder.RegisterInstance(new DebuggerSessionOptions());
        // Runs after the defaults; Autofac resolves a single service to its last registration, so
        // registrations made here take precedence.
        register?.Invoke(builder);
      });
  }
}
