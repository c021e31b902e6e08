/*
 * Declares a component that fills an AsyncGraphBuilder from call stacks and task decorators. It
 * reads values under the given fetch options and takes a cancellation token so a long fill can be
 * stopped.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Async.Graph.Fillers;

public interface IAsyncGraphFiller<TValue, TThread> where TValue : class
{
    void Fill([NotNull] AsyncGraphBuilder<TValue, TThread> asyncGraphBuilder,
        [NotNull] IEnumerable<CallStack> callStacks,
        [NotNull] IEnumerable<TaskDecorator<TValue>> tasks,
        [NotNull] IValueFetchOptions options,
        CancellationToken cancellationToken);
}
