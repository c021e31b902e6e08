namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The collector parameters as the protocol carries them to the started process: flags, refresh interval, and
  /// the counter providers and metrics joined into strings (null when there are none).
  /// </summary>
  public sealed record CollectorSessionArgs(
    ulong Flags,
    int? RefreshInterval,
    string? EventCountersProviders,
    string? Metrics,
    int? MaxTimeSeries,
    int? MaxHistograms);
}
