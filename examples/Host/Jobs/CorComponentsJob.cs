// Creates a CoreCLR session's components through the debugger core's modules: those of the CLR debugging API engine and of the debug injectors.
using System;
using System.Linq;
using Autofac;
using Autofac.Core;
using Host.Debugger;
using JetBrains.Debugger.Worker;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Threading;
using Mono.Debugging.Win32;

namespace Host.Jobs
{
  /// <summary>
  /// Lists the components that a debugger session registers from two engine assemblies, and tries
  /// to create each one. Run finds the assemblies, builds the container and begins a session scope
  /// for a CoreCLR debugger type, or a desktop CLR type when given "desktop".
  /// RegisterWorkerServices supplies that scope's worker services. Component types are resolved in
  /// full-name order, and each failure is counted and reported with the parameter it lacked. The
  /// exit code is 1 for bad arguments, 2 if any component stays unresolved, and 0 otherwise.
  /// </summary>
  public class CorComponentsJob : IHostJob
  {
    public string Name => "cor-components";

    public string Usage => " [desktop]: the session components of the CLR debugging API engine (and the debug injectors) for a CoreCLR session (or a desktop CLR one)";

    /// <summary>What the worker hands each session: its options, its own options and the queue its main thread pumps.</summary>
    public static void RegisterWorkerServices(ContainerBuilder builder)
    {
      builder.RegisterInstance(new DebuggerSessionOptions());
      builder.RegisterInstance(new DebuggerWorkerOptions()).As<IDebuggerWorkerOptions>();
      // InstancePerLifetimeScope gives each session scope its own queue, while the two option
      // objects above are single shared instances.
      builder.RegisterType<QueuedTasks>().As<IQueuedTasks>().InstancePerLifetimeScope();
    }

    public int Run(string[] args)
    {
      // Only no arguments or exactly "desktop" are accepted; "desktop extra" or "core" prints the
      // usage and returns 1.
      if (args.Length > 1 || args.Length == 1 && args[0] != "desktop")
      {
        Console.Error.WriteLine($"usage: Host {Name}{Usage}");
        return 1;
      }
      var assemblies = DebuggerContainer.FindAssemblies();
      // Assemblies are matched by simple name, taken from types in them so the names follow the
      // referenced builds.
      var engines = new[] { typeof(CorDebuggerSession).Assembly.GetName().Name, typeof(JetBrains.Debugger.DebugInjector.EtwDebuggerStoppageIntervalsProvider).Assembly.GetName().Name };
      var debuggerType = args.Length > 0 ? (CorDebuggerType) DesktopClrDebuggerType.Instance : GenericCoreClrDebuggerType.Instance;
      using var container = DebuggerContainer.Build(assemblies);
      using var session = DebuggerContainer.BeginSession(container, assemblies, debuggerType, RegisterWorkerServices);

      // LimitType is the concrete type each registration creates; Distinct drops a type registered
      // under several services, so each is resolved once.
      var components = session.ComponentRegistry.Registrations
        .Select(r => r.Activator.LimitType)
        .Where(t => engines.Contains(t.Assembly.GetName().Name))
        .Distinct().OrderBy(t => t.FullName).ToList();
      Console.WriteLine($"Session of {debuggerType.GetType().Name}: {components.Count} component(s) of {string.Join(", ", engines)}");
      var unresolved = 0;
      foreach (var type in components)
      {
        try
        {
          Console.WriteLine($"  {type.FullName}: created {session.Resolve(type).GetType().Name}");
        }
        catch (DependencyResolutionException e)
        {
          unresolved++;
          // The regex takes the quoted name after "Cannot resolve parameter" from the inner
          // message when there is one; without a match, the whole exception message is printed.
          var missing = System.Text.RegularExpressions.Regex.Match((e.InnerException ?? e).Message, "Cannot resolve parameter '([^']+)'");
          Console.WriteLine($"  {type.FullName}: unresolved, needs {(missing.Success ? missing.Groups[1].Value : e.Message)}");
        }
      }
      return unresolved == 0 ? 0 : 2;
    }
  }
}
