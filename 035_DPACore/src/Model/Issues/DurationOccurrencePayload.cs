/*
 * Summarizes timing for an occurrence: max and total duration, call counts and the threshold used,
 * with MaxDuration ticks as its Metric.
 */
using System;
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct DurationOccurrencePayload : IOccurrencePayload
  {
    public DurationOccurrencePayload(
      TimeSpan maxDuration,
      TimeSpan totalDuration,
      int count,
      int countOverThreshold,
      TimeSpan actualThreshold)
    {
      MaxDuration = maxDuration;
      TotalDuration = totalDuration;
      Count = count;
      CountOverThreshold = countOverThreshold;
      ActualThreshold = actualThreshold;
    }

    public TimeSpan MaxDuration { get; }
    public TimeSpan TotalDuration { get; }
    public TimeSpan ActualThreshold { get; }
    public int Count { get; }
    public int CountOverThreshold { get; }

    /// <summary>
    /// Integer tick division: 300 ms total over 3 calls gives 100 ms; Count 0 throws
    /// DivideByZeroException.
    /// </summary>
    public TimeSpan AverageDuration => TimeSpan.FromTicks(TotalDuration.Ticks / Count);

    public long Metric => MaxDuration.Ticks;
  }
}
