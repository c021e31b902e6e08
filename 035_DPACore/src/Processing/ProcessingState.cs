namespace DPA.Core.Processing
{
  /// <summary>
  /// Two-state progress flag shared by the pipeline stages.
  /// </summary>
  public enum ProcessingState
  {
    Processing,
    Ready
  }
}
