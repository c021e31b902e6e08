/*
 * Graph node for a task, with settable optional execution info, task id and parent task id.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.TasksView.Nodes.Execution;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  public class TasksViewTaskNode : TasksViewGraphNode
  {
    [CanBeNull]
    public ITasksViewNodeExecutionInfo ExecutionInfo { get; set; }
    public int? TaskId { get; set; }
    public int? ParentId { get; set; }
  }
}
