/*
 * Handles frames that execute a task on a thread, chosen by an abstract check in subclasses.
 * ProcessBefore reads the task from the frame's this value and, if it is still pending, assigns it
 * to the frame's thread in the graph builder together with the frame. ProcessAfter does nothing.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class TaskStartFramesProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsExecuteWithThreadLocal([NotNull] IStackFrame<TFrame> stackFrame);


  protected TaskStartFramesProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsExecuteWithThreadLocal(stackFrame);

  public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    var task = GetTaskFromFrame(stackFrame);
    // If this does not read as a task, or the task has already completed, the graph is left
    // unchanged.
    if (task is null || task.IsCompleted())
    {
      return;
    }

    graphBuilder.AssignTaskToThread(task, stackFrame.GetThread(), stackFrame);
  }

  public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
  }


  [CanBeNull]
  private TaskDecorator<TValue> GetTaskFromFrame([NotNull] IStackFrame stackFrame)
  {
    var thisValue = (stackFrame.GetThis(myDebuggerSession.EvaluationOptions) as IValue<TValue>);
    return thisValue?.ValueReference
      .AsTaskSafe(myDebuggerSession.EvaluationOptions);
  }
}
