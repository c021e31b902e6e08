/*
 * Links a stack frame that waits on a ManualResetEventSlim to the graph nodes already recorded as
 * waiting on that same event object. The manager asks IsApplicable for each frame. It calls
 * ProcessBefore while descending the stack and ProcessAfter once the frames beyond this one are
 * processed. Subclasses only decide which frames count as such a wait.
 */
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using JetBrains.Util;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors
{
  public abstract class ManualResetEventSlimWaitProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
    where TValue : class
  {
    /// <summary>
    /// Supplies the evaluation options used to read the frame's this value.
    /// </summary>
    private readonly IDebuggerSession myDebuggerSession;

    protected ManualResetEventSlimWaitProcessor([NotNull] IDebuggerSession debuggerSession)
    {
      myDebuggerSession = debuggerSession;
    }

    public bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      return IsManualResetEventSlimWait(stackFrame);
    }

    public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // Gives the thread a node first so ProcessAfter finds one for this frame.
      graphBuilder.AssignThreadIfNoCurrent(stackFrame.GetThread());
    }

    public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // The event is read from the frame's this object; a frame with no readable this, or a this
      // that cannot be viewed as the event type, gives null and the frame adds nothing.
      var mreFromFrame = GetMresFromFrame(stackFrame);
      if (mreFromFrame == null)
        return;

      var mresWaitingNodes = graphBuilder.GetWaitingNodes(mreFromFrame);
      // An event that nothing is recorded as waiting on adds no edge.
      if (mresWaitingNodes.Count == 0)
        return;

      // Expects a node for this frame to exist by now.
      var stackFrameNode = graphBuilder.GetNodeForFrameOrThrow(stackFrame);
      graphBuilder.SynchronousWait(stackFrameNode, mresWaitingNodes);
    }

    [CanBeNull]
    private ManualResetEventSlimDecorator<TValue> GetMresFromFrame([NotNull] IStackFrame<TFrame> stackFrame)
    {
      if (!(stackFrame.GetThis(myDebuggerSession.EvaluationOptions) is IValue<TValue> thisValue))
        return null;

      return thisValue.ValueReference.AsManualResetEventSlimSafeNoThrow(myDebuggerSession.EvaluationOptions);
    }

    /// <summary>
    /// IsApplicable forwards to this test alone and does not consult the graph builder.
    /// </summary>
    protected abstract bool IsManualResetEventSlimWait([NotNull] IStackFrame<TFrame> stackFrame);
  }
}
