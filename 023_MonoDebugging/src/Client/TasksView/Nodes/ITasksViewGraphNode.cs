using System.Collections.Generic;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  /// <summary>
  /// A task or thread of the tasks view and the nodes it waits for.
  /// </summary>
  public interface ITasksViewGraphNode
  {
    TasksViewNodeStatus Status { get; }

    IReadOnlyCollection<ITasksViewGraphNode> WaitsFor { get; }
  }
}
