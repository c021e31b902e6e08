// Shows the debug-time tracker of a session: the engine reports stops, the tracker gives the time the debuggee ran between two timestamps.
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Host.Debugger;
using JetBrains.Lifetimes;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.DebugTime;
using Mono.Debugging.DebugTime.Calculators;

namespace Host.Jobs
{
  /// <summary>
  /// Feeds stop intervals from the command line into a session's time tracker, with proxies
  /// standing in for the engine's session and corlib module.
  /// </summary>
  public class DebugTimeJob : IHostJob
  {
    public string Name => "debug-time";

    public string Usage => "<from> <to> [<stopStart>-<stopEnd> ...]: time the debuggee ran from <from> to <to> (timestamps), less the stops";

    public int Run(string[] args)
    {
      // Each stop is split at "-". For example, "5-8" gives ["5","8"], and the check below
      // requires exactly two parts that both parse as longs.
      var stops = args.Skip(2).Select(s => s.Split('-')).ToList();
      // Fewer than two arguments, a timestamp that does not parse, or a malformed stop prints the
      // usage and returns 1.
      if (args.Length < 2 || !long.TryParse(args[0], out var from) || !long.TryParse(args[1], out var to) || stops.Any(p => p.Length != 2 || !p.All(t => long.TryParse(t, out _))))
        return PrintUsage();

      var options = new DebuggerSessionOptions();
      EventHandler<ModuleLoadedEventArgs> moduleLoaded = null;
      using var sessionLifetime = new LifetimeDefinition();
      // The proxy answers only the listed members. ModuleLoaded subscriptions are kept in a local
      // delegate so the job can raise the event itself.
      var session = EngineProxy.Create<IDebuggerSession>(new Dictionary<string, Func<object[], object>>
      {
        ["get_Options"] = _ => options,
        ["get_Lifetime"] = _ => sessionLifetime.Lifetime,
        ["add_ModuleLoaded"] = a => moduleLoaded += (EventHandler<ModuleLoadedEventArgs>) a[0],
        ["remove_ModuleLoaded"] = a => moduleLoaded -= (EventHandler<ModuleLoadedEventArgs>) a[0],
      });
      // The module proxy answers only IsCorLib, as true.
      var corLib = EngineProxy.Create<IModuleInfo>(new Dictionary<string, Func<object[], object>> { ["get_IsCorLib"] = _ => true });

      var assemblies = DebuggerContainer.FindAssemblies();
      using var container = DebuggerContainer.Build(assemblies);
      using var scope = DebuggerContainer.BeginSession(container, assemblies, HostDebuggerType.Instance,
        builder => builder.RegisterInstance(session).As<IDebuggerSession>());

      var tracker = scope.Resolve<DebuggerTimeTracker>();
      // The event is raised after the tracker is resolved, so subscriptions made while resolving
      // it see a corlib load.
      moduleLoaded?.Invoke(session, new ModuleLoadedEventArgs(corLib, "System.Private.CoreLib.dll", "DefaultDomain"));
      options.ShowElapsedTimeBetweenDebuggerStops.Value = true;

      var engine = scope.Resolve<HostStopIntervalsProvider>();
      // Each stop is reported to the interval provider with its start and end timestamps.
      foreach (var stop in stops)
        engine.Stopped(long.Parse(stop[0]), long.Parse(stop[1]));

      var calculator = scope.Resolve<TimeBetweenDebuggerStopsCalculator>();
      long? ran;
      try
      {
        // The asynchronous result is awaited synchronously. An ArgumentException it throws is
        // printed, followed by the usage.
        ran = tracker.Calculate(Lifetime.Eternal, from, to, calculator).GetAwaiter().GetResult();
      }
      catch (ArgumentException e)
      {
        Console.Error.WriteLine(e.Message);
        return PrintUsage();
      }
      // A null result is printed as "(not tracked)".
      Console.WriteLine($"From {from} to {to} with {stops.Count} stop(s): the debuggee ran {ran?.ToString() ?? "(not tracked)"}");
      return 0;
    }

    private int PrintUsage()
    {
      Console.Error.WriteLine($"usage: Host {Name} {Usage}");
      return 1;
    }
  }
}
