/*
 * Declares a contract for building async graph nodes from captured call stacks and decorated task
 * values, reading values under the given fetch options with a token for cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Async
{
    public interface IAsyncGraphCreator<TValue> where TValue : class
    {
        /// <summary>
        /// All three inputs and the result are annotated as not null, so callers pass empty
        /// collections rather than null.
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<IAsyncGraphNode> Create([NotNull] IReadOnlyCollection<CallStack> callStacks,
                                                           [NotNull] IReadOnlyCollection<TaskDecorator<TValue>> tasks,
                                                           [NotNull] IValueFetchOptions options,
                                                           CancellationToken cancellationToken);
    }
}
