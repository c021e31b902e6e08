// Shows the debugger worker's components: marked assemblies found, global components created once, session components per debugger kind.
using System;
using System.Linq;
using Autofac;
using Host.Debugger;
using Mono.Debugging.Autofac;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.Symbols;

namespace Host.Jobs
{
  /// <summary>
  /// Builds the container once, checks that the global worker is a single instance, then opens one
  /// session scope per debugger type and lists what that scope resolves.
  /// </summary>
  public class DebuggerComponentsJob : IHostJob
  {
    public string Name => "debugger-components";

    public string Usage => ": the debugger's marked assemblies, global and session components as the container creates them";

    public int Run(string[] args)
    {
      var assemblies = DebuggerContainer.FindAssemblies();
      // Names are sorted so the output does not depend on discovery order.
      Console.WriteLine("Marked assemblies: " + string.Join(", ", assemblies.Select(a => a.GetName().Name).OrderBy(n => n)));
      using var container = DebuggerContainer.Build(assemblies);

      var worker = container.Resolve<HostDebuggerWorker>();
      // Resolving twice and comparing references shows whether the worker is shared.
      // InitializeCount shows how many times its initialization ran.
      Console.WriteLine($"Global {nameof(HostDebuggerWorker)}: same instance {ReferenceEquals(worker, container.Resolve<HostDebuggerWorker>())}, " +
                        $"initialized {worker.InitializeCount} time(s), lifetime injected {worker.Lifetime.IsAlive}");

      foreach (var debuggerType in new DebuggerType[] { DebuggerType.AnyDebugger, HostDebuggerType.Instance })
      {
        // Each session scope is disposed at the end of its loop pass, before the next type's scope
        // opens.
        using var session = DebuggerContainer.BeginSession(container, assemblies, debuggerType);
        // Resolving IEnumerable returns every registration visible to this session's scope, so the
        // two lists show which components each debugger type receives.
        var finders = session.Resolve<System.Collections.Generic.IEnumerable<IPdbPossibleLocationsFinder>>().Select(f => f.GetType().Name);
        var providers = session.Resolve<System.Collections.Generic.IEnumerable<IDebugIntervalsProvider>>().Select(p => p.GetType().Name);
        Console.WriteLine($"Session of {debuggerType.GetType().Name}: {nameof(PdbSearcher)} given finders [{string.Join(", ", finders)}], " +
                          $"interval providers [{string.Join(", ", providers)}]");
      }
      return 0;
    }
  }
}
