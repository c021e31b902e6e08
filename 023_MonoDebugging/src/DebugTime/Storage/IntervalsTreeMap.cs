/*
 * Stores closed stop intervals in a binary tree keyed by their start and merges overlapping
 * intervals on insert. An insert widens the new interval to cover any stored interval holding
 * either of its ends, deletes every stored interval whose start falls inside the widened range,
 * then adds the result. Reads are floor and ceiling lookups and range scans that copy matches into
 * new lists.
 */
using System;
using System.Collections.Generic;
using JetBrains.Util.Collections.JetBinaryTree;
using Mono.Debugging.DebugTime.Models;

namespace Mono.Debugging.DebugTime.Storage
{
  internal class IntervalsTreeMap : IIntervalsTreeMap, IReadonlyIntervalsTreeMap
  {
    readonly JetBinaryTree<long, DebuggerStopInterval> myIntervals = new JetBinaryTree<long, DebuggerStopInterval>();

    public void AddInterval(DebuggerStopInterval debuggerStopInterval)
    {
      // записываем в дерево интервал, состоящий из границ интервала stopArea и границ других интервалов
      // границы рассчитываются таким образом, чтобы границы других интервалов входили в конечный интервал

      long GetLeftBorder(DebuggerStopInterval interval)
      {
        // The inclusive floor finds a stored interval starting exactly at Start, and otherwise the
        // nearest one before it, which is the only one that can hold Start.
        var leftInterval = GetFloorInterval(interval.Start, true);
        if (leftInterval.HasValue && leftInterval.Value.Contains(interval.Start))
          return leftInterval.Value.Start;

        return interval.Start;
      }

      long GetRightBorder(DebuggerStopInterval interval)
      {
        var rightInterval = GetFloorInterval(interval.End, true);
        if (rightInterval.HasValue && rightInterval.Value.Contains(interval.End))
          return rightInterval.Value.End;

        return interval.End;
      }

      void RemoveIntervals(long from, long to)
      {
        // The inclusive ceiling catches an interval starting exactly at from; each following step
        // is exclusive from the removed start, to reach the next key.
        var existing = GetCeilingInterval(from, true);
        while (existing.HasValue && existing.Value.Start <= to)
        {
          myIntervals.Remove(existing.Value.Start);
          existing = GetCeilingInterval(existing.Value.Start, false);
        }
      }

      // Example: with [10,20] and [30,40] stored, adding [15,35] gives left border 10 and right
      // border 40; both stored intervals start inside [10,40], so they are removed and a single
      // [10,40] is added.
      var point = GetLeftBorder(debuggerStopInterval);
      var end = GetRightBorder(debuggerStopInterval);
      RemoveIntervals(point, end);

      // The key is free because point lies in the removed range.
      myIntervals.Add(point, new DebuggerStopInterval(point, end));
    }

    public void Remove(long point)
    {
      myIntervals.Remove(point);
    }

    public void Clear()
    {
      myIntervals.Clear();
    }

    public IEnumerable<DebuggerStopInterval> GetFloorIntervals(long point, bool inclusive)
    {
      var intervals = new List<DebuggerStopInterval>();
      var state = 0;

      // The scan starts at key 0, so only starts from 0 up to point are returned; the result is a
      // copy, so callers may change the tree while walking it.
      myIntervals.IteratePairsInInterval(0, point, true, inclusive, ref state,
        delegate(ref int s, long p, DebuggerStopInterval data)
        {
          intervals.Add(data);
          return true;
        });

      return intervals;
    }

    public IEnumerable<DebuggerStopInterval> GetIntervals(long from, long to, bool fromInclusive, bool toInclusive)
    {
      var intervals = new List<DebuggerStopInterval>();
      var state = 0;

      myIntervals.IteratePairsInInterval(from, to, fromInclusive, toInclusive, ref state,
        delegate(ref int s, long p, DebuggerStopInterval data)
        {
          intervals.Add(data);
          return true;
        });

      return intervals;
    }

    public DebuggerStopInterval? GetFloorInterval(long point, bool inclusive)
    {
      // Null when no key lies at or before the point, or strictly before it if exclusive.
      return myIntervals.TryGetFloorData(point, inclusive, out var interval) ? interval : (DebuggerStopInterval?) null;
    }

    public DebuggerStopInterval? GetCeilingInterval(long point, bool inclusive)
    {
      return myIntervals.TryGetCeilingData(point, inclusive, out var interval) ? interval : (DebuggerStopInterval?) null;
    }
  }
}
