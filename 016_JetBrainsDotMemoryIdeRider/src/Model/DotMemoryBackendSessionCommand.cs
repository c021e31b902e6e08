namespace JetBrains.Rider.Model
{
  /// <summary>What the profiler process is told to do with its running profiling session.</summary>
  public enum DotMemoryBackendSessionCommand
  {
    NoCommand,
    TakeSnapshot,
    Complete
  }
}
