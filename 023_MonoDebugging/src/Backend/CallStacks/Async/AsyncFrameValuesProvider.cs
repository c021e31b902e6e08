/*
 * Supplies this, locals and arguments for async frames by reading the values hoisted into the
 * frame's state machine, not the frame's own slots. It applies only to AsyncStackFrame instances
 * and registers with priority 3. For any other frame, each method falls back to null or an empty
 * sequence.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
namespace Mono.Debugging.Backend.CallStacks.Async
{
  public abstract class AsyncFrameValuesProvider<TFrame, TValue>: StackFrameValuesProviderBase<TFrame, TValue>
    where TValue : class
  {
    protected AsyncFrameValuesProvider([NotNull] ILogger logger)
      : base(logger)
    {
    }

    public override bool IsApplicable(IStackFrame<TFrame> frame)
    {
      return frame is AsyncStackFrame<TFrame>;
    }

    protected override IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      if (frame is AsyncStackFrame<TFrame> asyncStackFrame)
      {
        // The cast assumes the adapter created for this frame is typed with TValue; a mismatch
        // throws InvalidCastException before the extractor is reached.
        var thisRefefence = ((IFramePhysicalAdapter<TValue>) asyncStackFrame.PhysicalAdapter).GetThis();
        return HoistedValuesExtractor.GetHoistedThisReference(thisRefefence, options);
      }
      return null;
    }

    public override IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      if (frame is AsyncStackFrame<TFrame> asyncStackFrame)
      {
        // The cast requires the frame to have been built with an AsyncStateMachineDecorator of
        // TValue, as AsyncFramesProviderBase does when it creates async frames.
        return HoistedValuesExtractor.GetHoistedVariables(((AsyncStateMachineDecorator<TValue>) asyncStackFrame.AsyncAsyncStateMachine).ValueReference, options, null);
      }
      return EmptyList<IValueReference<TValue>>.Collection;
    }

    public override IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      if (frame is AsyncStackFrame<TFrame> asyncStackFrame)
      {
        var asyncStateMachine = (AsyncStateMachineDecorator<TValue>) asyncStackFrame.AsyncAsyncStateMachine;
        return HoistedValuesExtractor.GetHoistedArguments(asyncStateMachine.ValueReference, options);
      }
      return EmptyList<IValueReference<TValue>>.Collection;
    }

    /// <summary>
    /// StackFrameValuesProviders tries lower values first, so this provider is consulted before any
    /// provider with a larger priority.
    /// </summary>
    public override int Priority => 3;
  }
}
