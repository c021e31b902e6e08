/*
 * Handles frames of a wait on several tasks. ProcessBefore makes the frame's thread current in the
 * graph builder. Using the node that call returns, it records a synchronous wait on the tasks
 * taken from the frame's tasks argument. That argument is read as a list and its elements as
 * tasks, dropping anything unreadable and any task already completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class TaskWaitAllProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsWaitAll([NotNull] IStackFrame<TFrame> stackFrame);


  protected TaskWaitAllProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsWaitAll(stackFrame);

  public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    // The returned node is the source of the wait. SynchronousWait is called even when no pending
    // tasks remain.
    var current = graphBuilder.AssignThreadIfNoCurrent(stackFrame.GetThread());
    var tasks = GetTasksFromFrame(stackFrame);
    graphBuilder.SynchronousWait(current, tasks);
  }

  public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
  }


  [NotNull]
  private IEnumerable<TaskDecorator<TValue>> GetTasksFromFrame([NotNull] IStackFrame<TFrame> stackFrame)
  {
    var values = stackFrame.GetArguments2(myDebuggerSession.EvaluationOptions);
    // SingleOrDefault throws if two arguments are named tasks. A missing argument, or one that
    // can't be read as a list, gives an empty array.
    var arg = (values.SingleOrDefault(x => x.SimpleName == "tasks") as IValue<TValue>);
    var tasksArray = arg?.ValueReference
      .AsListSafe(myDebuggerSession.EvaluationOptions);

    if (tasksArray is null)
    {
      return Array.Empty<TaskDecorator<TValue>>();
    }

    var tasks = new List<TaskDecorator<TValue>>();
    foreach (var reference in tasksArray.GetElementReferences())
    {
      // Elements that don't read as tasks are skipped one by one rather than failing the whole
      // list.
      var task = reference.AsTaskSafe(myDebuggerSession.EvaluationOptions);
      if (task is null)
      {
        continue;
      }

      tasks.Add(task);
    }

    // Where is lazy, so completion is checked when the caller enumerates the sequence. For
    // example, three elements where one isn't a task and one has completed leave one task to wait
    // on.
    return tasks.Where(x => x.NotCompleted());
  }
}
