/*
 * Node for one unfinished task, which may carry its async state machine. Equality and the hash
 * code both come from the wrapped task decorator and require the exact same runtime type, so two
 * node instances for equal tasks collapse into one entry in the wait sets and in GetAllNodes.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Async.Graph.Nodes
{
  public class TaskNode<TValue> : AsyncGraphNode, ITaskNode<TValue> where TValue : class
  {
    public TaskNode([NotNull] TaskDecorator<TValue> task)
    {
      Task = task;
    }

    [NotNull]
    public TaskDecorator<TValue> Task { get; }
    [CanBeNull]
    public AsyncStateMachineDecorator<TValue> StateMachine { get; set; }

    protected bool Equals(TaskNode<TValue> other)
    {
      return Task.Equals(other.Task);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((TaskNode<TValue>)obj);
    }

    public override int GetHashCode()
    {
      return Task.GetHashCode();
    }
  }
}
