/*
 * Records where a node runs on its thread: the frame index where it starts and its position in the
 * thread's node list, which leads to the node that follows it.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Nodes
{
  public class ExecutionInfo : IExecutionInfo
  {
    private readonly NodesOnThread myNodesOnThread;
    private readonly int myIndexOnStack;

    public ExecutionInfo([NotNull] NodesOnThread nodesOnThread, int indexOnStack, int frameIndex)
    {
      myNodesOnThread = nodesOnThread;
      myIndexOnStack = indexOnStack;
      FrameIndex = frameIndex;
    }

    public int FrameIndex { get; }

    public long ThreadId => myNodesOnThread.ThreadId;

    public IEnumerable<IStackFrame> GetFrames()
    {
      return myNodesOnThread.GetFrames(FrameIndex, GetEndFrameIndex());
    }

    IAsyncGraphNode IExecutionInfo.Next => Next;

    public AsyncGraphNode Next => myNodesOnThread.GetNextNode(myIndexOnStack);

    private int GetEndFrameIndex()
    {
      // Frames run from FrameIndex down to just above the next node's start, so FrameIndex 7 with
      // the next node at 3 yields frames 7, 6, 5 and 4; with no next node the frames run down to
      // 0.
      return Next?.ExecutionInfo?.FrameIndex + 1 ?? 0;
    }
  }
}
