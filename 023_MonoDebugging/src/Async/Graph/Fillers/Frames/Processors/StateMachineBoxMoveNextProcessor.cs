/*
 * Recognises frames where a boxed async state machine is running, using an abstract check that
 * subclasses supply. For the shared base, it reads the frame's this value as a state machine box
 * and asks that box for its state machine.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Client;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class StateMachineBoxMoveNextProcessor<TValue, TThread, TFrame> : StateMachineFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsStateMachineBoxMoveNext([NotNull] IStackFrame<TFrame> stackFrame);


  protected StateMachineBoxMoveNextProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public override bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsStateMachineBoxMoveNext(stackFrame);


  [CanBeNull]
  protected override AsyncStateMachineDecorator<TValue> GetStateMachineFromFrame(IStackFrame<TFrame> stackFrame)
  {
    var thisValue = (stackFrame.GetThis(myDebuggerSession.EvaluationOptions) as IValue<TValue>);
    // Any step can yield null: this may not be an IValue, it may not read as a box, or the box may
    // have no state machine. A null result makes ProcessBefore in the base do nothing for the
    // frame.
    return thisValue?.ValueReference
      .AsStateMachineBoxSafeNoThrow(myDebuggerSession.EvaluationOptions)
      ?.GetStateMachine();
  }
}
