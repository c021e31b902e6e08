namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's commands the frontend sends to profiled processes.</summary>
  public enum ProfilerCoreCommand
  {
    Start,
    Detach,
    GetSnapshot,
    Drop,
    Pause,
    Resume,
    Terminate,
    Kill,
    PauseDataCollectionIfPossible
  }
}
