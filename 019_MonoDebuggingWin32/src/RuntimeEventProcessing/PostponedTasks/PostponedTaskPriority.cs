namespace Mono.Debugging.Win32.RuntimeEventProcessing.PostponedTasks
{
  /// <summary>How urgently a postponed runtime task runs; Highest tasks do not count as postponed events of a thread.</summary>
  public enum PostponedTaskPriority
  {
    Normal,
    Highest,
  }
}
