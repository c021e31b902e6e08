/*
 * Describes an async graph node: optional execution info plus two never-null collections of the
 * nodes it waits on, asynchronously or synchronously.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Async.Graph.Nodes
{
    public interface IAsyncGraphNode
    {
        [CanBeNull] IExecutionInfo ExecutionInfo { get; }

        [NotNull] IReadOnlyCollection<IAsyncGraphNode> WaitsAsynchronously();

        [NotNull] IReadOnlyCollection<IAsyncGraphNode> WaitsSynchronously();
    }
}
