/*
 * Links async iterator tasks to whatever is awaiting their next value. For each iterator state
 * machine the subclass supplies, it reads the promise for the next value or end. If that promise
 * is still pending and has a continuation, it follows the continuation through delegates and
 * wrappers until it reaches a state machine box, a runner or a task. It then records that object
 * as asynchronously waiting on the iterator's own task. A set of visited object ids, new for each
 * continuation, stops cycles.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.List;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values.Render;
using JetBrains.Util;
using System.Threading;

namespace Mono.Debugging.Async.Graph.Fillers.Tasks
{
  public abstract class AsyncEnumerableProcessor<TValue, TThread> : IAsyncGraphFiller<TValue, TThread>
    where TValue : class
  {
    /// <summary>
    /// Subclasses pick the iterator state machines out of the known tasks; null entries may appear
    /// and Fill skips them.
    /// </summary>
    [NotNull]
    protected abstract IEnumerable<AsyncIteratorStateMachineDecorator<TValue>> GetStateMachines([NotNull] IEnumerable<TaskDecorator<TValue>> tasks,
                                                                                                [NotNull] IValueFetchOptions options,
                                                                                                CancellationToken cancellationToken);

    public void Fill(AsyncGraphBuilder<TValue, TThread> asyncGraphBuilder,
                     IEnumerable<CallStack> callStacks,
                     IEnumerable<TaskDecorator<TValue>> tasks,
                     IValueFetchOptions options,
                     CancellationToken cancellationToken)
    {
      // The call stacks are not used by this filler.
      var stateMachines = GetStateMachines(tasks, options, cancellationToken);
      foreach (var stateMachine in stateMachines)
      {
        if (stateMachine == null)
          continue;

        var promiseOfValueOrEnd = stateMachine.GetPromiseOfValueOrEnd();
        // A completed promise has nobody waiting on it, so no edge is added.
        if (promiseOfValueOrEnd.IsCompleted())
          continue;

        // A pending promise with no registered continuation has no awaiter to link.
        var continuationState = promiseOfValueOrEnd.GetContinuationState();
        if (continuationState == null)
          continue;

        // The iterator's task, reached through the state machine's builder, is the node the found
        // awaiter waits on; without it there is nothing to link.
        var asyncIteratorTask = stateMachine.GetBuilder().GetTask();
        if (asyncIteratorTask == null)
          continue;

        ProcessContinuationOfAsyncIterator(asyncIteratorTask, continuationState, asyncGraphBuilder, options);
      }
    }

    private static void ProcessContinuationOfAsyncIterator([NotNull] TaskDecorator<TValue> asyncIteratorTask,
                                                           [NotNull] IObjectValueRole<TValue> continuationState,
                                                           [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder,
                                                           [NotNull] IValueFetchOptions options)
    {
      // A new set per top-level continuation, so an object seen while walking one iterator can be
      // visited again for another.
      var visited = new HashSet<long>();
      ProcessContinuationOfAsyncIterator(asyncIteratorTask, continuationState, options, graphBuilder, visited);
    }

    private static void ProcessContinuationOfAsyncIterator([NotNull] TaskDecorator<TValue> asyncIteratorTask,
                                                           [NotNull] IObjectValueRole<TValue> continuationState,
                                                           [NotNull] IValueFetchOptions options,
                                                           [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder,
                                                           [NotNull] ISet<long> visited)
    {
      // Add returns false for an id already seen, which ends the walk when a delegate or wrapper
      // leads back to an earlier object.
      if (!visited.Add(continuationState.UniqueId))
        return;

      if (continuationState is IDelegateValueRole<TValue> continuationStateDelegate)
      {
        // The delegate's target, fetched with full invokes only if the options allow them, is the
        // continuation examined next.
        var target = continuationStateDelegate.GetTarget(options.AllowFullInvokes());
        if (target != null)
          ProcessContinuationOfAsyncIterator(asyncIteratorTask, target, options, graphBuilder, visited);
      }
      else switch (continuationState)
      {
        // Only a box that has not completed is recorded as waiting.
        case AsyncStateMachineBoxDecorator<TValue> continuationStateBox when continuationStateBox.NotCompleted():
          graphBuilder.AsynchronousWait(continuationStateBox, asyncIteratorTask);
          break;

        // Runners are linked without a completion check.
        case MoveNextRunnerDecorator<TValue> continuationStateRunner:
          graphBuilder.AsynchronousWait(continuationStateRunner, asyncIteratorTask);
          break;

        case ContinuationWrapperDecorator<TValue> continuationStateWrapper:
        {
          // The wrapper is unwrapped to its inner action and that action is walked in turn.
          var continuationAction = continuationStateWrapper.GetContinuationAction();
          if (continuationAction != null)
            ProcessContinuationOfAsyncIterator(asyncIteratorTask, continuationAction, options, graphBuilder, visited);
          break;
        }

        // Reached only when no case above matched; a continuation that matches no case is ignored.
        case TaskDecorator<TValue> task when task.NotCompleted():
          graphBuilder.AsynchronousWait(task, asyncIteratorTask);
          break;
      }
    }
  }
}
