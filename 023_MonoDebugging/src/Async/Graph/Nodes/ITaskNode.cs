/*
 * Graph node for a task that always carries its task decorator and may carry an async state
 * machine decorator, which can be null.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Async.Graph.Nodes
{
    public interface ITaskNode<TValue> : IAsyncGraphNode
        where TValue : class
    {
        [NotNull] TaskDecorator<TValue> Task { get; }

        [CanBeNull] AsyncStateMachineDecorator<TValue> StateMachine { get; }
    }
}
