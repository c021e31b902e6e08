/*
 * Keeps the ordered list of graph nodes running on one thread's call stack, and SetCurrent stamps
 * each node with its list position and the frame index where it starts. The last node added is
 * Current. ExecutionInfo uses the positions to find the following node and so the range of frames
 * each node covers. GetNodeAt binary searches the list by frame index to map a frame back to its
 * node, which relies on nodes being added in frame-index order.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph
{
  public class NodesOnThread
  {
    private readonly List<AsyncGraphNode> myNodes;
    private readonly CallStack myCallStack;

    public NodesOnThread([NotNull] CallStack callStack)
    {
      myCallStack = callStack;
      myNodes = new List<AsyncGraphNode>();
    }

    public long ThreadId => myCallStack.ThreadId;

    public int FramesCount => myCallStack.StackFrames.Count;

    [CanBeNull]
    public AsyncGraphNode Current => myNodes.LastOrDefault();

    [CanBeNull]
    public AsyncGraphNode GetNextNode(int index)
    {
      if (index + 1 < myNodes.Count)
      {
        return myNodes[index + 1];
      }

      return null;
    }

    [NotNull, ItemNotNull]
    public IEnumerable<IStackFrame> GetFrames(int @from, int to)
    {
      var frames = new List<IStackFrame>();
      // Counts down, with both ends included, and returns an empty list when from is below to.
      for (var i = from; i >= to; i--)
      {
        frames.Add(myCallStack.StackFrames[i]);
      }

      return frames;
    }

    [CanBeNull]
    public AsyncGraphNode GetNodeAt(int frameIndex)
    {
      BinarySearchResult<AsyncGraphNode> result = myNodes.BinarySearchEx(left => frameIndex - left.ExecutionInfo.FrameIndex);
      // -1 means no node matched the frame index, and the method returns null.
      int findIndex = result.NearestIndexNotAboveTargetOrMinus1;
      if (findIndex != -1)
      {
        return myNodes[findIndex];
      }

      return null;
    }

    public void SetCurrent([NotNull] AsyncGraphNode node, int startIndex)
    {
      // The same node pushed twice in a row is not added again, so it keeps its existing
      // ExecutionInfo.
      if (Current == node)
      {
        return;
      }

      node.ExecutionInfo = new ExecutionInfo(this, myNodes.Count, startIndex);
      myNodes.Add(node);
    }
  }
}
