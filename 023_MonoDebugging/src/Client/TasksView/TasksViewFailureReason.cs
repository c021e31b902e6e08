namespace Mono.Debugging.Client.TasksView
{
  /// <summary>
  /// Why the tasks view has no graph to show.
  /// </summary>
  public enum TasksViewFailureReason
  {
    /// <summary>The runtime can't list its tasks.</summary>
    Unsupported,
    /// <summary>Reading the tasks failed this time.</summary>
    Unavailable,
  }
}
