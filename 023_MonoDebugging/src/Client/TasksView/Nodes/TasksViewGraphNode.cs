/*
 * Abstract mutable base for tasks view graph nodes, holding a status and the nodes this one waits
 * for.
 */
using System.Collections.Generic;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.TasksView.Nodes.Execution;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  public abstract class TasksViewGraphNode : ITasksViewGraphNode
  {
    public TasksViewNodeStatus Status { get; set; }
    public IReadOnlyCollection<ITasksViewGraphNode> WaitsFor { get; set; }
  }
}
