/*
 * Handles frames of a wait on a single task, like TaskRunSynchronouslyProcessor. ProcessBefore
 * makes the frame's thread current. ProcessAfter reads the task from this, and if the task is
 * still pending and the frame's node has no next step yet, it records a synchronous wait on it.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class TaskWaitProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsInternalWait([NotNull] IStackFrame<TFrame> stackFrame);


  protected TaskWaitProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsInternalWait(stackFrame);

  public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    graphBuilder.AssignThreadIfNoCurrent(stackFrame.GetThread());
  }

  public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    var task = GetTaskFromFrame(stackFrame);
    // If no task can be read, or it has already completed, nothing is linked and the node is not
    // looked up.
    if (task is null || task.IsCompleted())
    {
      return;
    }

    // The node must already exist for this frame; this call throws otherwise.
    var currentNode = graphBuilder.GetNodeForFrameOrThrow(stackFrame);

    // A null ExecutionInfo counts as no next step, so the wait is added. If a next step is already
    // set, this frame adds no second link.
    if (currentNode.ExecutionInfo?.Next is null)
    {
      graphBuilder.SynchronousWait(currentNode, task);
    }
  }


  [CanBeNull]
  private TaskDecorator<TValue> GetTaskFromFrame([NotNull] IStackFrame<TFrame> stackFrame)
  {
    var thisValue = (stackFrame.GetThis(myDebuggerSession.EvaluationOptions) as IValue<TValue>);
    return thisValue?.ValueReference
      .AsTaskSafe(myDebuggerSession.EvaluationOptions);
  }
}
