/*
 * Represents a logical async caller frame that borrows its call stack and raw frame from the
 * MoveNext frame it was found on. It also carries the state machine that identifies which async
 * method it stands for. It reports no caller frame, so it does not link into the physical caller
 * chain.
 */
using Debugger.Common.Ranges;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.CallStacks.Async
{
    public class AsyncStackFrame<TFrame> : StackFrameBase<TFrame>
    {
        [NotNull]
        private readonly IStackFrame<TFrame> myMoveNextMethodFrame;

        public AsyncStackFrame([NotNull] IStackFrame<TFrame> moveNextMethodFrame,
                            int index,
                            [NotNull] IAsyncStateMachineDecorator asyncAsyncStateMachine,
                            [NotNull] IStackFrameServicesFacade<TFrame> frameServices)
          : base(index, frameServices)
        {
            myMoveNextMethodFrame = moveNextMethodFrame;
            AsyncAsyncStateMachine = asyncAsyncStateMachine;
        }

        [NotNull]
        public IAsyncStateMachineDecorator AsyncAsyncStateMachine { get; }

        public override ICallStack CallStack => myMoveNextMethodFrame.CallStack;

        public override TFrame Frame => myMoveNextMethodFrame.Frame;

        public override IStackFrame CallerFrame => null;
    }
}
