/*
 * Recognizes frames that run a MoveNextRunner and hands the state machine it wraps to the
 * StateMachineFramesProcessor base, which does the graph work. Subclasses only pick out which
 * frames qualify.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Client;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors
{
  public abstract class MoveNextRunnerRunProcessor<TValue, TThread, TFrame> : StateMachineFramesProcessor<TValue, TThread, TFrame>
    where TValue : class
  {
    /// <summary>
    /// Supplies the evaluation options used to read the frame's this value.
    /// </summary>
    private readonly IDebuggerSession myDebuggerSession;

    protected MoveNextRunnerRunProcessor([NotNull] IDebuggerSession debuggerSession)
    {
      myDebuggerSession = debuggerSession;
    }

    public override bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      return IsMoveNextRunnerRun(stackFrame);
    }

    protected override AsyncStateMachineDecorator<TValue> GetStateMachineFromFrame(IStackFrame<TFrame> stackFrame)
    {
      // Null-propagation means an unreadable this, a non-IValue this, or one that cannot be viewed
      // as a runner all return null instead of throwing.
      var runnerRef = (stackFrame.GetThis(myDebuggerSession.EvaluationOptions) as IValue<TValue>)?
                      .ValueReference.AsMoveNextRunnerSafeNoThrow(myDebuggerSession.EvaluationOptions);
      return runnerRef?.GetStateMachine();
    }

    /// <summary>
    /// The only test IsApplicable uses.
    /// </summary>
    protected abstract bool IsMoveNextRunnerRun([NotNull] IStackFrame<TFrame> stackFrame);
  }
}
