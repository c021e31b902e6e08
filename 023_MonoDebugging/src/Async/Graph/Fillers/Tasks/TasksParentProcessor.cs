/*
 * Links each pending task to its pending parent when the parent is waiting for its children,
 * recording the parent as asynchronously waiting on the child.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values.Render;
using System.Threading;

namespace Mono.Debugging.Async.Graph.Fillers.Tasks
{
  [DebuggerSessionComponent]
  public class TasksParentProcessor<TValue, TThread> : IAsyncGraphFiller<TValue, TThread>
    where TValue : class
  {
    public void Fill(AsyncGraphBuilder<TValue, TThread> asyncGraphBuilder,
                     IEnumerable<CallStack> callStacks,
                     IEnumerable<TaskDecorator<TValue>> tasks,
                     IValueFetchOptions options,
                     CancellationToken cancellationToken)
    {
      // Only the tasks are used; call stacks, options and the token are ignored.
      foreach (var task in tasks)
        ProcessTask(task, asyncGraphBuilder);
    }

    private static void ProcessTask([NotNull] TaskDecorator<TValue> task, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // A completed child holds nobody up.
      if (task.IsCompleted())
        return;

      var parent = task.GetParent();
      // A task with no parent, or with a finished parent, adds no edge.
      if (parent == null || parent.IsCompleted())
        return;

      // A parent that is not waiting on its children adds no edge even while both are pending.
      if (parent.IsWaitingOnChildren())
        graphBuilder.AsynchronousWait(parent, task);
    }
  }
}
