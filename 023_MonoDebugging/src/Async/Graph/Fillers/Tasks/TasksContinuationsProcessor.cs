/*
 * Builds wait edges from each pending task's registered continuations. A task's continuation
 * object is either a single value or a list, which is flattened. Each continuation is resolved
 * through delegates, await-task continuations and wrappers until it reaches something that can
 * wait: a ContinueWith task, a state machine box, a runner, another task, or one of two
 * event-based waiters. The first four become AsynchronousWait edges on the task, the event-based
 * waiters SynchronousWait edges. Visited ids are tracked per continuation to stop cycles.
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
  [DebuggerSessionComponent]
  public class TasksContinuationsProcessor<TValue, TThread> : IAsyncGraphFiller<TValue, TThread>
    where TValue : class
  {
    public void Fill(AsyncGraphBuilder<TValue, TThread> asyncGraphBuilder,
                     IEnumerable<CallStack> callStacks,
                     IEnumerable<TaskDecorator<TValue>> tasks,
                     IValueFetchOptions options,
                     CancellationToken cancellationToken)
    {
      // Only the tasks and options are used; call stacks and the token are ignored.
      foreach (var task in tasks)
        ProcessTask(task, options, asyncGraphBuilder);
    }

    private void ProcessTask([NotNull] TaskDecorator<TValue> task, [NotNull] IValueFetchOptions options, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // A completed task has no pending waiters to record.
      if (task.IsCompleted())
        return;

      ProcessTaskContinuations(task, options, graphBuilder);
    }

    private void ProcessTaskContinuations([NotNull] TaskDecorator<TValue> task, [NotNull] IValueFetchOptions options, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      var taskContinuations = GetTaskContinuations(task, options);
      foreach (var continuation in taskContinuations)
        ProcessContinuation(task, continuation, options, graphBuilder);
    }

    [NotNull, ItemNotNull]
    private static IEnumerable<IObjectValueRole<TValue>> GetTaskContinuations([NotNull] TaskDecorator<TValue> task, [NotNull] IValueFetchOptions options)
    {
      // Null means no continuations are registered, so the sequence is empty.
      var continuationObject = task.GetContinuationObject();
      if (continuationObject == null)
        yield break;

      // Several continuations are stored as a list; elements that cannot be read as objects are
      // dropped by SelectNotNull.
      if (continuationObject is ListDecorator<TValue> continuationList)
      {
        var continuationTasks = continuationList.GetElementReferences()
                                                .SelectNotNull(x => x.AsObjectSafe(options));
        foreach (var continuation in continuationTasks)
          yield return continuation;

        yield break;
      }

      // A single continuation is yielded as is.
      yield return continuationObject;
    }

    private void ProcessContinuation([NotNull] TaskDecorator<TValue> task,
                                     [NotNull] IObjectValueRole<TValue> continuation,
                                     [NotNull] IValueFetchOptions options,
                                     [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // A new set for each continuation, so separate continuations of the same task are walked
      // independently.
      var visited = new HashSet<long>();
      ProcessContinuation(task, continuation, options, graphBuilder, visited);
    }

    private void ProcessContinuation([NotNull] TaskDecorator<TValue> task,
                                     [NotNull] IObjectValueRole<TValue> continuation,
                                     [NotNull] IValueFetchOptions options,
                                     [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder,
                                     [NotNull] ISet<long> visited)
    {
      // Add returns false for an id already seen, ending the walk when delegates or wrappers lead
      // back to an earlier object.
      if (!visited.Add(continuation.UniqueId))
        return;

      if (continuation is IDelegateValueRole<TValue> continuationDelegate)
      {
        // The delegate's target, fetched with full invokes only if the options allow them, is the
        // object examined next.
        var target = continuationDelegate.GetTarget(options.AllowFullInvokes());
        if (target != null)
          ProcessContinuation(task, target, options, graphBuilder, visited);
      }
      else switch (continuation)
      {
        case AwaitTaskContinuationDecorator<TValue> awaitTaskContinuation:
          // The await continuation is resolved to its action, which is walked in turn.
          var awaitTaskAction = awaitTaskContinuation.GetAction();
          if (awaitTaskAction != null)
            ProcessContinuation(task, awaitTaskAction, options, graphBuilder, visited);
          break;

        case ContinueWithTaskContinuationDecorator<TValue> continueWithContinuation:
          var nextTask = continueWithContinuation.GetContinuationTask();
          // The ContinueWith task waits on this one only while it is itself pending; a null or
          // completed task adds nothing.
          if (nextTask != null && nextTask.NotCompleted())
            graphBuilder.AsynchronousWait(nextTask, task);
          break;

        // Only a box that has not completed is recorded as waiting.
        case AsyncStateMachineBoxDecorator<TValue> continuationBox when continuationBox.NotCompleted():
          graphBuilder.AsynchronousWait(continuationBox, task);
          break;

        // Runners are linked without a completion check.
        case MoveNextRunnerDecorator<TValue> continuationRunner:
          graphBuilder.AsynchronousWait(continuationRunner, task);
          break;

        case ContinuationWrapperDecorator<TValue> continuationWrapper:
        {
          // The wrapper is unwrapped to its inner action and that action is walked in turn.
          var continuationAction = continuationWrapper.GetContinuationAction();
          if (continuationAction != null)
            ProcessContinuation(task, continuationAction, options, graphBuilder, visited);

          break;
        }

        // Reached only when no earlier case matched; a continuation that matches no case is
        // ignored.
        case TaskDecorator<TValue> waitingTask when waitingTask.NotCompleted():
          graphBuilder.AsynchronousWait(waitingTask, task);
          break;

        // These two event-based waiters are recorded with SynchronousWait rather than
        // AsynchronousWait.
        case SetOnCountdownMresDecorator<TValue> setOnCountdownMres:
          graphBuilder.SynchronousWait(setOnCountdownMres, task);
          break;

        case SetOnInvokeMresDecorator<TValue> setOnInvokeMres:
          graphBuilder.SynchronousWait(setOnInvokeMres, task);
          break;
      }
    }
  }
}
