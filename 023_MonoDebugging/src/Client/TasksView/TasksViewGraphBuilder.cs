/*
 * Turns async graph nodes into tasks view nodes by handing each node to the one mapper that claims
 * it. It makes two passes over the same grouping. First every node gets its view node. Then each
 * mapper processes its group with the complete node-to-view-node map, so it can reach view nodes
 * created by other mappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Async;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Client.Values.Render;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.TasksView
{
  [DebuggerSessionComponent]
  public class TasksViewGraphBuilder
  {
    [NotNull] private readonly IEnumerable<IAsyncGraphNodeMapper> myMappers;

    public TasksViewGraphBuilder([NotNull] IEnumerable<IAsyncGraphNodeMapper> mappers) => myMappers = mappers;

    [NotNull]
    public IReadOnlyCollection<TasksViewGraphNode> CreateNodes(
      [NotNull] IReadOnlyCollection<CallStack> callStacks,
      [NotNull] IReadOnlyCollection<IAsyncGraphNode> nodes,
      [NotNull] IValueFetchOptions options)
    {
      // Materialized so GetMapper runs once per node and both passes see the same groups.
      var groups= nodes.GroupBy(GetMapper).ToArray();
      var map = CreateTasksViewNodes(groups);
      ProcessNodes(groups, callStacks, options, map);
      return map.Values.ToArray();
    }

    [NotNull]
    private static IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> CreateTasksViewNodes(
      [NotNull] IEnumerable<IGrouping<IAsyncGraphNodeMapper, IAsyncGraphNode>> groups)
    {
      // Add throws if the same node appears twice in the input, which aborts CreateNodes.
      var result = new Dictionary<IAsyncGraphNode, TasksViewGraphNode>();

      foreach (var group in groups)
      {
        var mapper = group.Key;
        foreach (var node in group)
          result.Add(node, mapper.CreateNode(node));
      }

      return result;
    }

    private static void ProcessNodes(
      [NotNull] IEnumerable<IGrouping<IAsyncGraphNodeMapper, IAsyncGraphNode>> groups,
      [NotNull] IReadOnlyCollection<CallStack> callStacks,
      [NotNull] IValueFetchOptions options,
      [NotNull] IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      foreach (var group in groups)
        group.Key.ProcessNodes(group, callStacks, options, map);
    }

    [NotNull]
    private IAsyncGraphNodeMapper GetMapper([NotNull] IAsyncGraphNode node) =>
      myMappers.Single(mapper => mapper.IsApplicable(node));
  }
}
