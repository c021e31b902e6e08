/*
 * Fills the Tasks view's thread nodes from the async graph's thread nodes, following the same
 * protocol as the task processor. `IsApplicable` claims the nodes and `CreateNode` makes empty
 * view nodes. `ProcessNodes` then sets each node's thread id, its filtered frames, a status and
 * the nodes it waits for. Every thread node is required to carry execution info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.TasksView.Nodes.Execution;
using Mono.Debugging.Client.Values.Render;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Async;

namespace Mono.Debugging.Client.TasksView.Processors
{
  public class ThreadNodeProcessor<TThread> : IAsyncGraphNodeMapper
  {
    private readonly FramesFilterer framesFilterer;

    public ThreadNodeProcessor(FramesFilterer framesFilterer)
    {
      this.framesFilterer = framesFilterer;
    }

    public bool IsApplicable(IAsyncGraphNode asyncGraphNode) =>
      asyncGraphNode is ThreadNode<TThread>;

    public TasksViewGraphNode CreateNode(IAsyncGraphNode asyncGraphNode) =>
      new TasksViewThreadNode();

    public void ProcessNodes(
      IEnumerable<IAsyncGraphNode> asyncGraphNodes,
      IEnumerable<CallStack> callStacks,
      IValueFetchOptions options,
      IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      // The cast assumes every node passed here is an `IThreadNode<TThread>`, and any other node
      // throws during the enumeration.
      foreach (var node in asyncGraphNodes.Cast<IThreadNode<TThread>>())
      {
        var tasksViewNode = map[node] as TasksViewThreadNode ?? throw new InvalidOperationException();
        ProcessNode(node, tasksViewNode, map);
      }
    }

    private void ProcessNode(
      [NotNull] IThreadNode<TThread> threadNode,
      [NotNull] TasksViewThreadNode tasksViewThreadNode,
      [NotNull] IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      tasksViewThreadNode.ThreadId = threadNode.Thread.Id;
      tasksViewThreadNode.ExecutionInfo = GetExecutionInfo(threadNode);
      tasksViewThreadNode.Status = GetStatus(threadNode);
      tasksViewThreadNode.WaitsFor = GetWaitsFor(threadNode, map);
    }

    [CanBeNull]
    private SyncExecutionInfo GetExecutionInfo([NotNull] IThreadNode<TThread> threadNode)
    {
      // Unlike task nodes, a thread node without execution info is treated as an error rather than
      // given a fallback.
      var executionInfo = threadNode.ExecutionInfo ?? throw new InvalidOperationException("Thread must always have execution info");
      
      var filteredFrames = framesFilterer.FilterFrames(executionInfo.GetFrames().ToArray());
      return new SyncExecutionInfo(executionInfo.ThreadId, filteredFrames);
    }

    private static TasksViewNodeStatus GetStatus(
      [NotNull] IAsyncGraphNode graphNode)
    {
      // Every thread node shown in this view is reported as Blocked, whatever the graph node's
      // state.
      return TasksViewNodeStatus.Blocked;
    }

    [NotNull, ItemNotNull]
    private static IReadOnlyCollection<TasksViewGraphNode> GetWaitsFor(
      [NotNull] IAsyncGraphNode graphNode,
      [NotNull] IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      var next = graphNode.ExecutionInfo?.Next;
      // When a `Next` node exists, it is the only node reported, and the synchronous waits are
      // ignored.
      if (next != null) return new[] {map[next]};

      return graphNode
        .WaitsSynchronously()
        .SelectNotNull(node => map[node])
        .ToArray();
    }
  }
}
