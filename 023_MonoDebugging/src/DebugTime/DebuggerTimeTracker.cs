/*
 * Gathers debugger stop intervals from the injected providers into a per-session store and answers
 * elapsed-time queries over that store. Nothing happens until the core library loads. After that,
 * and only while the ShowElapsedTimeBetweenDebuggerStops option is true, every provider's open and
 * close events feed the store, each provider is started, and a background loop trims old
 * intervals. When the option's lifetime ends, the store is reset. Calculate first waits for the
 * largest provider delay, so pending border events reach the store before the calculator runs over
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.DebugTime.Calculators;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.DebugTime.Models;
using Mono.Debugging.DebugTime.Storage.Accessor;
using Mono.Debugging.Utils;

namespace Mono.Debugging.DebugTime
{
  [DebuggerSessionComponent(typeof(DebuggerType))]
  public class DebuggerTimeTracker
  {
    [NotNull] private readonly ILogger myLogger = Logger.GetLogger<DebuggerTimeTracker>();
    [NotNull] private readonly IntervalsStorageAccessor myStorageAccessor;

    /// <summary>
    /// Serves both as the pause between cleanup passes and as the age past which closed intervals
    /// are trimmed, so queries can rely only on roughly the last 90 seconds of stops.
    /// </summary>
    private static readonly TimeSpan CLEAN_PERIOD = TimeSpan.FromSeconds(90);
    /// <summary>
    /// Materialized once so the same set is subscribed, checked for emptiness and asked for delays.
    /// </summary>
    [NotNull] private readonly IReadOnlyCollection<IDebugIntervalsProvider> myDebugIntervalProviders;
    private readonly Lifetime mySessionLifetime;

    public DebuggerTimeTracker([NotNull] Lifetime sessionLifetime,
                               [NotNull] IDebuggerSession debuggerSession,
                               [NotNull] IEnumerable<IDebugIntervalsProvider> debugIntervalProviders)
    {
      mySessionLifetime = sessionLifetime;
      myStorageAccessor = new IntervalsStorageAccessor(sessionLifetime);
      myDebugIntervalProviders = debugIntervalProviders.ToArray();

      debuggerSession.OnCorLibLoaded(_ =>
      {
        using (PerfStatCookie.MeasureScope("DebuggerTimeTracker.OnCorLibLoaded"))
        {
          debuggerSession.Options.ShowElapsedTimeBetweenDebuggerStops.WhenTrue(mySessionLifetime, lifetime =>
          {
            // Any lifetime that ends, whether by the option turning false or by the session
            // ending, wipes open and closed intervals, so re-enabling the option starts from an
            // empty store.
            lifetime.OnTermination(myStorageAccessor.Reset);
            foreach (var intervalsProvider in myDebugIntervalProviders)
            {
              // Handlers are attached before Start is called, so borders raised while a provider
              // starts still reach the store.
              intervalsProvider.IntervalOpened.Advise(lifetime, ProcessIntervalOpened);
              intervalsProvider.IntervalClosed.Advise(lifetime, ProcessIntervalClosed);
              intervalsProvider.Start(lifetime);
            }

            // Not awaited: the loop runs on its own and stops with the same lifetime as the
            // subscriptions.
            Clean(lifetime).NoAwait();
          });
        }
      });
    }

    [NotNull]
    public async Task<long?> Calculate(Lifetime queryLifetime, long from, long to, IDebugTimeCalculator calculator)
    {
      // Equal bounds are accepted; only a reversed range is rejected.
      if (from > to)
        throw new ArgumentException("from must be <= to");
      // Null means there is no provider to measure with, which differs from zero elapsed time; it
      // also keeps First() in WaitForEventPropagation from running on an empty sequence.
      if (myDebugIntervalProviders.IsEmpty())
        return null;

      // The wait is bound to both lifetimes, so ending either the session or the query ends it.
      var longestUpdateTimeLifetime = Lifetime.Intersect(mySessionLifetime, queryLifetime);
      await WaitForEventPropagation(longestUpdateTimeLifetime);

      return myStorageAccessor.Calculate(queryLifetime, from, to, calculator);
    }

    private Task WaitForEventPropagation(Lifetime lifetime)
    {
      // Waits as long as the slowest provider, e.g. delays of 10 ms and 50 ms give a 50 ms wait.
      var maxDelay = myDebugIntervalProviders.Select(x => x.GetDelay()).OrderByDescending(_ => _).First();
      myLogger.WhenTrace()?.Log($"Time to wait for event propagation: {maxDelay.TotalMilliseconds}");
      return Task.Delay(maxDelay, lifetime);
    }

    private void ProcessIntervalOpened(IntervalBorder border)
    {
      myStorageAccessor.IntervalOpened(border);
    }

    private void ProcessIntervalClosed(IntervalBorder border)
    {
      myStorageAccessor.IntervalClosed(border);
    }

    private async Task Clean(Lifetime lifetime)
    {
      // Converted to timestamp ticks so it can be subtracted directly from
      // Stopwatch.GetTimestamp().
      var cutFromNow = CLEAN_PERIOD.ToQpcTicks();
      while (lifetime.IsAlive)
      {
        // The delay comes first, so the first trim happens one full period after enabling.
        await Task.Delay(CLEAN_PERIOD, lifetime).ConfigureAwait(false);
        // The cut is now minus 90 seconds; closed intervals lying wholly before it are dropped.
        var cutTime = Stopwatch.GetTimestamp() - cutFromNow;
        // Errors from a pass are logged and swallowed, so one failure does not stop later passes.
        Logger.Catch(() => myStorageAccessor.CleanBefore(cutTime));
      }
    }
  }
}
