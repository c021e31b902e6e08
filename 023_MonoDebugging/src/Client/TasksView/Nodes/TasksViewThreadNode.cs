/*
 * Graph node for a thread, carrying its synchronous execution info and thread id.
 */
using System.Diagnostics.CodeAnalysis;
using Mono.Debugging.Client.TasksView.Nodes.Execution;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  public class TasksViewThreadNode : TasksViewGraphNode
  {
    [NotNull]
    public SyncExecutionInfo ExecutionInfo { get; set; }
    public long ThreadId { get; set; }
  }
}
