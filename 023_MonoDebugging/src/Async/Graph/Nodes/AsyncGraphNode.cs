/*
 * Holds, for one thread or task node, the nodes it waits for synchronously, the nodes it waits for
 * asynchronously, and where it runs on a thread's stack. Edges live in hash sets, so adding the
 * same node twice, or a TaskNode equal by its task, keeps a single entry. The getters return the
 * live sets, and the interface versions return the same sets through IReadOnlyCollection
 * covariance.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Async.Graph.Nodes
{
  /// <summary> 
  /// Represents thread or task and the nodes it waits for, synchronously or asynchronously
  /// </summary> 
  public abstract class AsyncGraphNode : IAsyncGraphNode
  {
    private readonly HashSet<AsyncGraphNode> myAsynchronousWait = new HashSet<AsyncGraphNode>();
    private readonly HashSet<AsyncGraphNode> mySynchronousWait = new HashSet<AsyncGraphNode>();

    [CanBeNull]
    public ExecutionInfo ExecutionInfo { get; set; }

    public void WaitsAsynchronouslyFor([NotNull] AsyncGraphNode node)
    {
      myAsynchronousWait.Add(node);
    }

    public void WaitsSynchronouslyFor([NotNull] AsyncGraphNode task)
    {
      mySynchronousWait.Add(task);
    }

    public void WaitsSynchronouslyFor([NotNull] IEnumerable<AsyncGraphNode> tasks)
    {
      mySynchronousWait.AddRange(tasks);
    }

    IExecutionInfo IAsyncGraphNode.ExecutionInfo => ExecutionInfo;

    public IReadOnlyCollection<AsyncGraphNode> WaitsAsynchronously()
    {
      return myAsynchronousWait;
    }

    public IReadOnlyCollection<AsyncGraphNode> WaitsSynchronously()
    {
      return mySynchronousWait;
    }

    IReadOnlyCollection<IAsyncGraphNode> IAsyncGraphNode.WaitsSynchronously()
    {
      return WaitsSynchronously();
    }

    IReadOnlyCollection<IAsyncGraphNode> IAsyncGraphNode.WaitsAsynchronously()
    {
      return WaitsAsynchronously();
    }
  }
}
