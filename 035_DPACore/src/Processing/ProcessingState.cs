namespace DPA.Core.Processing
{
  /// <summary>
  /// Progress flag shared by the pipeline stages; Idle when processing stopped with no process left; NotStarted until a
  /// frontend provider is bound to the backend's state.
  /// </summary>
  public enum ProcessingState
  {
    Processing,
    Ready,
    Idle,
    NotStarted
  }
}
