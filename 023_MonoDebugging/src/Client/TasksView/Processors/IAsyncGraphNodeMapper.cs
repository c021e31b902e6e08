using System.Collections.Generic;
using Mono.Debugging.Async;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.TasksView.Processors
{
  /// <summary>
  /// Turns the async graph nodes of one kind into tasks view nodes, first creating them, then filling
  /// them in once the nodes of every kind exist.
  /// </summary>
  public interface IAsyncGraphNodeMapper
  {
    bool IsApplicable(IAsyncGraphNode asyncGraphNode);

    TasksViewGraphNode CreateNode(IAsyncGraphNode asyncGraphNode);

    void ProcessNodes(IEnumerable<IAsyncGraphNode> asyncGraphNodes, IEnumerable<CallStack> callStacks,
      IValueFetchOptions options, IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map);
  }
}
