/*
 * Feeds stop intervals to a DebuggerTimeTracker and checks how much time between stops it counts
 * in a window. Engine is a DispatchProxy that serves as both IDebuggerSession and IModuleInfo. It
 * answers only the options, the ModuleLoaded subscription and IsCorLib, and throws
 * NotSupportedException for any other member. Track raises ModuleLoaded with a corlib module and
 * turns on the elapsed-time option before it returns. Stops opens and closes stoppage intervals at
 * the timestamps the test gives.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.DebugTime;
using Mono.Debugging.DebugTime.Calculators;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.DebugTime.Models;

namespace Mono.Debugging.Tests
{
  public class DebugTimeTests
  {
    // The engine's side: a session that loads the core library, and a provider of its stops.
    public class Engine : DispatchProxy
    {
      public readonly DebuggerSessionOptions Options = new DebuggerSessionOptions();
      public EventHandler<ModuleLoadedEventArgs> ModuleLoaded;

      /// <summary>
      /// Dispatches on the member's name. A subscription arrives as add_ModuleLoaded and is kept in
      /// the field, so Track can raise the event itself.
      /// </summary>
      protected override object Invoke(MethodInfo method, object[] args)
      {
        switch (method.Name)
        {
          case "get_Options": return Options;
          case "add_ModuleLoaded": ModuleLoaded += (EventHandler<ModuleLoadedEventArgs>) args[0]; return null;
          // The same proxy type also stands for the loaded module, so IsCorLib answers true.
          case "get_IsCorLib": return true;
          default: throw new NotSupportedException(method.Name);
        }
      }
    }

    private class Stops : DebugIntervalsProvider
    {
      public override void Start(Lifetime lifetime) { }
      public override TimeSpan GetDelay() => TimeSpan.FromMilliseconds(100);
      public void Open(Guid id, long at) => OpenInterval(new IntervalBorder(new IntervalId(id, DebugIntervalType.Stoppage), at));
      public void Close(Guid id, long at) => CloseInterval(new IntervalBorder(new IntervalId(id, DebugIntervalType.Stoppage), at));
    }

    private static (DebuggerTimeTracker, Stops) Track(Lifetime lifetime)
    {
      var session = DispatchProxy.Create<IDebuggerSession, Engine>();
      var engine = (Engine) (object) session;
      var stops = new Stops();
      var tracker = new DebuggerTimeTracker(lifetime, session, new[] { stops });
      // The tracker has to subscribe while it is constructed; if ModuleLoaded were still null,
      // invoking it here would throw NullReferenceException.
      engine.ModuleLoaded(session, new ModuleLoadedEventArgs(DispatchProxy.Create<IModuleInfo, Engine>(), "corlib", "domain"));
      engine.Options.ShowElapsedTimeBetweenDebuggerStops.Value = true;
      return (tracker, stops);
    }

    [Fact]
    public async Task TimeBetweenStopsLeavesOutTheStops()
    {
      using var lifetime = new LifetimeDefinition();
      var (tracker, stops) = Track(lifetime.Lifetime);
      var id = Guid.NewGuid();
      stops.Open(id, 150);
      stops.Close(id, 170);

      // The window from 100 to 200 spans 100 units. The stop from 150 to 170 takes 20 of them,
      // which leaves 80.
      Assert.Equal(80, await tracker.Calculate(Lifetime.Eternal, 100, 200, new TimeBetweenDebuggerStopsCalculator()));
    }

    [Fact]
    public async Task StopStillOpenEndsTheWindowAndBackwardsWindowIsRefused()
    {
      using var lifetime = new LifetimeDefinition();
      var (tracker, stops) = Track(lifetime.Lifetime);
      stops.Open(Guid.NewGuid(), 160);

      // A stop opened at 160 and never closed ends the counted time there: 160 - 100 = 60.
      Assert.Equal(60, await tracker.Calculate(Lifetime.Eternal, 100, 200, new TimeBetweenDebuggerStopsCalculator()));
      // A window whose start comes after its end is refused with ArgumentException.
      await Assert.ThrowsAsync<ArgumentException>(() => tracker.Calculate(Lifetime.Eternal, 200, 100, new TimeBetweenDebuggerStopsCalculator()));
    }
  }
}
