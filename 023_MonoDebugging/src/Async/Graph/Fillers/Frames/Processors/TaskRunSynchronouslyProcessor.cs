/*
 * Handles frames where a task runs synchronously. On the way in, it makes the frame's thread the
 * builder's current one. On the way out, it reads the task from the frame's this value. If that
 * task is still pending and the frame's node has no next step yet, it records that the node waits
 * synchronously on the task.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class TaskRunSynchronouslyProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsInternalRunSynchronously([NotNull] IStackFrame<TFrame> stackFrame);


  protected TaskRunSynchronouslyProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsInternalRunSynchronously(stackFrame);

  public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    graphBuilder.AssignThreadIfNoCurrent(stackFrame.GetThread());
  }

  public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    var task = GetTaskFromFrame(stackFrame);
    if (task is null || task.IsCompleted())
    {
      return;
    }

    // The node for this frame must already exist by now; this call throws otherwise.
    var currentNode = graphBuilder.GetNodeForFrameOrThrow(stackFrame);

    // A null ExecutionInfo counts as no next step, so a wait is added. If a next step is already
    // recorded, this frame adds no second link.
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
