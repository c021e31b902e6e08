using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.DebugTime.Models;
using Mono.Debugging.DebugTime.Storage;

namespace Mono.Debugging.DebugTime.Calculators
{
  /// <summary>
  /// Calculates debug time interval between two counters using only closed intervals (debugger stopped between counters inclusively)
  /// </summary>
  [DebuggerSessionComponent(typeof(DebuggerType))]
  public class TimeBetweenDebuggerStopsCalculator : IDebugTimeCalculator
  {
    public long Calculate(Lifetime queryLifetime, long from, long to, IReadonlyIntervalsTreeMap closedIntervals, IEnumerable<IntervalBorder> openIntervals)
    {
      if (from == to)
        return 0;

      // An open non-evaluation interval has no end yet, so nothing from its start onward is
      // counted. The window is cut at that start.
      var earliestOpenInterval = GetEarliestOpenInterval(openIntervals);
      if (earliestOpenInterval is {} unpairedBorder)
      {
        if (unpairedBorder.Qpc <= from) // doesn't intersect with queried window
          return 0;
        if (unpairedBorder.Qpc < to) // intersects, shrink queried window
          to = unpairedBorder.Qpc;
      }

      queryLifetime.ThrowIfNotAlive();
      // If debugger was stopped for all time queried, then just return 0
      var fromInterval = closedIntervals.GetFloorInterval(from, true);
      var toInterval = closedIntervals.GetFloorInterval(to, true);
      if (fromInterval is {} fromStop && toInterval is {} toStop)
      {
        if (fromStop.Contains(from) && toStop.Contains(to))
        {
          // Both ends fall in the same stop, so the whole window was stopped.
          if (fromStop.Equals(toStop))
            return 0;
        }
      }

      queryLifetime.ThrowIfNotAlive();
      // shrink queried window to remove edge cases
            from = fromInterval is {} fromInterval1 && fromInterval1.Contains(from) ? fromInterval1.End : from;
      to = toInterval is {} toInterval1 && toInterval1.Contains(to) ? toInterval1.Start : to;

      // Example: from 120, to 200, stop [150, 170] inside gives 80 - 20 = 60.
      var result = to - from;

      var intersectedIntervals = closedIntervals.GetIntervals(@from, to, false, false);
      queryLifetime.ThrowIfNotAlive();
      foreach (var intersectedInterval in intersectedIntervals)
        result -= intersectedInterval.End - intersectedInterval.Start; // remove debugger stop intervals

      return result;
    }

    static IntervalBorder? GetEarliestOpenInterval(IEnumerable<IntervalBorder> openIntervals)
    {
      var result = openIntervals.Where(x => !IsEvaluation(x)) // async evaluation shouldn't prevent calculation  
        .OrderBy(x => x.Qpc)
        .FirstOrDefault();
      
      // The default value means there is no open non-evaluation border.
      if (result.Equals(default))
        return null;

      return result;
    }
    
    static bool IsEvaluation(IntervalBorder intervalBorder)
      => intervalBorder.Id.Type == DebugIntervalType.Evaluation;
  }
}
