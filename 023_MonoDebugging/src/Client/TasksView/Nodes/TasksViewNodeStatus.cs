namespace Mono.Debugging.Client.TasksView.Nodes
{
  /// <summary>
  /// What a task or thread of the tasks view is doing.
  /// </summary>
  public enum TasksViewNodeStatus
  {
    Active,
    Scheduled,
    Awaiting,
    Blocked,
    Deadlocked,
  }
}
