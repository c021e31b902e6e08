/*
 * Holds the raw tracking state: open interval starts keyed by id, waiting for their end, and
 * closed intervals kept in a merging tree map. An end border pairs with the stored start of the
 * same id to form a closed interval, unless no such start exists or the end is not later than the
 * last cleanup cut. CleanBefore trims old closed intervals and remembers the cut. Reset empties
 * both stores and forgets the cut.
 */
using System.Collections.Generic;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.DebugTime.Models;

namespace Mono.Debugging.DebugTime.Storage
{
  internal class DebugIntervalsStorage
  {
    private readonly ILogger myLogger = Logger.GetLogger<DebugIntervalsStorage>();
    private readonly ClosedIntervalsStorage myClosedIntervals = new ClosedIntervalsStorage();
    private readonly OpenIntervalsStorage myOpenIntervals = new OpenIntervalsStorage();

    /// <summary>
    /// Null until the first cleanup and again after Reset; while it is null, no end is rejected for
    /// age.
    /// </summary>
    public long? LastCleanTime { get; private set; }
    public IReadonlyIntervalsTreeMap ClosedIntervals => myClosedIntervals.TreeMap;
    public IEnumerable<IntervalBorder> OpenIntervals => myOpenIntervals.Intervals;

    public void ProcessIntervalOpened(IntervalBorder intervalStart)
    {
      myOpenIntervals.Add(intervalStart);
      myLogger.WhenTrace()?.Log($"Opened: {intervalStart}");
    }

    public void ProcessIntervalClosed(IntervalBorder intervalEnd)
    {
      // Removal both finds and consumes the start, so a repeated close for the same id is ignored.
      if (!myOpenIntervals.Remove(intervalEnd.Id, out var intervalStart))
      {
        myLogger.WhenTrace()?.Log($"Closed: {intervalEnd}, but no corresponding interval start");
        return;
      }

      //интервал остановки может быть очень близко к LastCleanTime, не учитываем такие
      if (LastCleanTime != null && intervalEnd.Qpc <= LastCleanTime)
      {
        myLogger.WhenTrace()?.Log($"Closed: {intervalEnd}, but before LastCleanTime: {LastCleanTime}");
        return;
      }

      // Only ends after LastCleanTime get here: with a cut of 1000, an end at 1000 is dropped and
      // one at 1001 is stored, even when its start lies before 1000.
      myClosedIntervals.AddInterval(new DebuggerStopInterval(intervalStart.Qpc, intervalEnd.Qpc));
      myLogger.WhenTrace()?.Log($"Closed: {intervalEnd}");
    }

    public void CleanBefore(long time)
    {
      myLogger.WhenTrace()?.Log($"Cleaning: {time}");
      myClosedIntervals.CleanBefore(time);
      // Recorded after pruning, so later ends at or before this cut are refused by
      // ProcessIntervalClosed.
      LastCleanTime = time;
    }

    public void Reset()
    {
      myLogger.WhenTrace()?.Log("Cleaning all");
      myOpenIntervals.Clear();
      myClosedIntervals.Clear();
      LastCleanTime = null;
    }

    private class OpenIntervalsStorage
    {
      private readonly Dictionary<IntervalId, IntervalBorder> myIntervalById =
        new Dictionary<IntervalId, IntervalBorder>();

      public IEnumerable<IntervalBorder> Intervals => myIntervalById.Values;

      public void Add(IntervalBorder intervalStart)
      {
        // The indexer overwrites, so a second open for the same id replaces the first and the
        // interval is measured from the later start.
        myIntervalById[intervalStart.Id] = intervalStart;
      }

      public bool Remove(IntervalId id, out IntervalBorder intervalStart)
      {
        return myIntervalById.Remove(id, out intervalStart);
      }

      public void Clear()
      {
        myIntervalById.Clear();
      }
    }

    private class ClosedIntervalsStorage
    {
      private readonly IntervalsTreeMap myTreeMap = new IntervalsTreeMap();

      public IReadonlyIntervalsTreeMap TreeMap => myTreeMap;

      public void AddInterval(DebuggerStopInterval interval) => myTreeMap.AddInterval(interval);

      public void CleanBefore(long time)
      {
        // Only intervals starting before the cut are candidates, and those for which
        // Contains(time) holds are kept whole: with a cut of 100, an interval from 10 to 40 is
        // removed while one from 50 to 150 survives; removing during the loop works because the
        // tree map returns a copied list.
        foreach (var interval in myTreeMap.GetFloorIntervals(time, false))
          if (!interval.Contains(time))
            myTreeMap.Remove(interval.Start);
      }

      public void Clear()
      {
        myTreeMap.Clear();
      }
    }
  }
}
