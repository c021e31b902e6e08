namespace DPA.Core.DataCollector.Dal;

/// <summary>
/// An event with the collector's timestamp, counted in ticks of the session's timer.
/// </summary>
public readonly record struct EventWithTimestamp<T>(T Event, ulong Timestamp);
