/*
 * Stores debugger stop intervals keyed by long points, through a mutable interface and a read-only
 * one that declare the same four queries. The bool flags choose whether the bound point itself
 * counts. Floor and ceiling lookups return a nullable interval, so callers must handle a null
 * result.
 */
using System.Collections.Generic;
using Mono.Debugging.DebugTime.Models;

namespace Mono.Debugging.DebugTime.Storage
{
  public interface IIntervalsTreeMap
  {
    void AddInterval(DebuggerStopInterval debuggerStopInterval);
    void Remove(long point);
    void Clear();

    IEnumerable<DebuggerStopInterval> GetFloorIntervals(long point, bool inclusive);

    IEnumerable<DebuggerStopInterval> GetIntervals(long from, long to, bool fromInclusive, bool toInclusive);

    DebuggerStopInterval? GetFloorInterval(long point, bool inclusive);

    DebuggerStopInterval? GetCeilingInterval(long point, bool inclusive);
  }

  /// <summary>
  /// This interface does not inherit from IIntervalsTreeMap, so a store must implement both to be
  /// passed where either is expected.
  /// </summary>
  public interface IReadonlyIntervalsTreeMap
  {
    IEnumerable<DebuggerStopInterval> GetFloorIntervals(long point, bool inclusive);

    IEnumerable<DebuggerStopInterval> GetIntervals(long from, long to, bool fromInclusive, bool toInclusive);

    DebuggerStopInterval? GetFloorInterval(long point, bool inclusive);

    DebuggerStopInterval? GetCeilingInterval(long point, bool inclusive);
  }
}
