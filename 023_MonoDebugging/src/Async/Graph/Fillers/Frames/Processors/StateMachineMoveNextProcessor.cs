/*
 * Recognises frames where a state machine's own step method runs, using an abstract check that
 * subclasses supply. For the shared base, it finds the state machine through the frame's this
 * value. Lookups use options derived from the session's with compiler-generated members shown. The
 * same options object is passed to every read that follows, so the role check and the machine read
 * agree.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class StateMachineMoveNextProcessor<TValue, TThread, TFrame> : StateMachineFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsStateMachineMoveNext([NotNull] IStackFrame<TFrame> stackFrame);


  protected StateMachineMoveNextProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public override bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsStateMachineMoveNext(stackFrame);


  [CanBeNull]
  protected override AsyncStateMachineDecorator<TValue> GetStateMachineFromFrame(IStackFrame<TFrame> stackFrame)
  {
    // Compiler-generated members are switched on through CloneWith, not set on the session's
    // options themselves, and the state machine is read with this setting.
    var options = myDebuggerSession.EvaluationOptions
                                   .CloneWith(x => x.ShowCompilerGeneratedMembers = true);
    var thisValue = (stackFrame.GetThis(options) as IValue<TValue>);
    return thisValue is null ? null : GetStateMachine(thisValue, options);
  }


  [CanBeNull]
  private static AsyncStateMachineDecorator<TValue> GetStateMachine(
    [NotNull] IValue<TValue> thisValue,
    IValueFetchOptions          options
  )
  {
    // A role that cannot be found gives null rather than an exception, so the frame is skipped.
    var primaryRole = thisValue.GetPrimaryRoleNoThrow(options);
    if (primaryRole is null)
    {
      return null;
    }

    // When this has a pointer-like role, the machine is read from the value it refers to rather
    // than from the pointer. Any other role reads this directly as the machine.
    if (primaryRole is IPointerLikeValueRole<TValue> pointer)
    {
      return pointer.UnderlyingValueReference.AsStateMachineSafe(options);
    }

    return thisValue.ValueReference.AsStateMachineSafe(options);
  }
}
