using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.CallStacks
{
    /// <summary>A physical frame of a call stack: the engine's frame at its index, the caller the next one down.</summary>
    public class StackFrame<TFrame> : StackFrameBase<TFrame>
    {
        private readonly ICallStack<TFrame> myCallStack;

        public StackFrame(ICallStack<TFrame> callStack, TFrame frame, int index, IStackFrameServicesFacade<TFrame> frameServices)
          : base(index, frameServices)
        {
            myCallStack = callStack;
            Frame = frame;
        }

        public override ICallStack CallStack => myCallStack;

        public override TFrame Frame { get; }

        public override IStackFrame CallerFrame => Index + 1 < myCallStack.Frames.Count ? myCallStack.Frames[Index + 1] : null;
    }
}
