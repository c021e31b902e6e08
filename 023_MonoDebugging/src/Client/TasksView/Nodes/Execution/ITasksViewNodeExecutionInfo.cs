namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  /// <summary>
  /// Where a task of the tasks view runs: on a thread's frames, in an async frame, or nowhere known.
  /// </summary>
  public interface ITasksViewNodeExecutionInfo
  {
  }
}
