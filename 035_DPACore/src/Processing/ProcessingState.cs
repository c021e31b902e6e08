namespace DPA.Core.Processing
{
  /// <summary>
  /// Progress flag shared by the pipeline stages; Idle when processing stopped with no process left.
  /// </summary>
  public enum ProcessingState
  {
    Processing,
    Ready,
    Idle
  }
}
