namespace JetBrains.Rider.Model
{
  /// <summary>
  /// How the start of a DPA session under a run process ended, as the IDE frontend is told.
  /// </summary>
  public enum SessionResult
  {
    Success,
    Undefined,
    Unavailable,
    Failed,
    OtherSessionIsRunning,
    IncompatibleDpaVersion,
    EmptyModuleList
  }
}
