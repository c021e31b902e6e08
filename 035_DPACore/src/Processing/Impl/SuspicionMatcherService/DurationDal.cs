/*
 * Converts duration occurrence payloads to their stored form and back, for the helpers that store
 * durations.
 */
using System;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// Durations are stored as ticks.
  /// </summary>
  internal static class DurationDal
  {
    /// <summary>
    /// Each TimeSpan becomes its count of 100 ns ticks, so 1.5 s is stored as 15,000,000. FromDal
    /// restores it exactly through TimeSpan.FromTicks.
    /// </summary>
    public static DurationDalOccurrencePayload ToDal(DurationOccurrencePayload payload) =>
      new DurationDalOccurrencePayload(payload.MaxDuration.Ticks, payload.TotalDuration.Ticks, payload.Count,
        payload.CountOverThreshold, payload.ActualThreshold.Ticks);

    public static DurationOccurrencePayload FromDal(DurationDalOccurrencePayload payload) =>
      new DurationOccurrencePayload(TimeSpan.FromTicks(payload.MaxDuration), TimeSpan.FromTicks(payload.TotalDuration),
        payload.Count, payload.CountOverThreshold, TimeSpan.FromTicks(payload.ActualThreshold));
  }
}
