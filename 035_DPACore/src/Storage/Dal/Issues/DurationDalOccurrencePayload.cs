using System.Runtime.InteropServices;
using DPA.Core.Model.Session;

namespace DPA.Core.Storage.Dal.Issues;

/// <summary>
/// Durations in ticks: three longs at offsets 0, 8 and 16, then two ints at 24 and 28.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct DurationDalOccurrencePayload : IDalOccurrencePayload
{
  public const int Size = 32;

  public DurationDalOccurrencePayload(long maxDuration, long totalDuration, int count, int countOverThreshold, long actualThreshold)
  {
    MaxDuration = maxDuration;
    TotalDuration = totalDuration;
    Count = count;
    CountOverThreshold = countOverThreshold;
    ActualThreshold = actualThreshold;
  }

  [FieldOffset(0)]
  public readonly long MaxDuration;
  [FieldOffset(8)]
  public readonly long TotalDuration;
  [FieldOffset(16)]
  public readonly long ActualThreshold;
  [FieldOffset(24)]
  public readonly int Count;
  [FieldOffset(28)]
  public readonly int CountOverThreshold;

  /// <summary>
  /// The metric is the longest duration, as for the record count.
  /// </summary>
  public long Metric => MaxDuration;
}
