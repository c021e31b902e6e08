/*
 * Execution info for a graph node: a thread id, an optional next node, and a never-null sequence
 * of stack frames.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Nodes
{
    public interface IExecutionInfo
    {
        long ThreadId { get; }

        [CanBeNull] IAsyncGraphNode Next { get; }

        [NotNull] IEnumerable<IStackFrame> GetFrames();
    }
}
