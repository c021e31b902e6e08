namespace JetBrains.Rider.Model
{
  /// <summary>What the IDE frontend asks of a running profiling session.</summary>
  public enum DotMemoryHostSessionCommandType
  {
    Restore,
    Complete
  }
}
