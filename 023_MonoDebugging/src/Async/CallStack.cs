/*
 * Holds the stack frames captured for one thread and splits them by kind. GetPhysicalFrames keeps
 * every frame that is not an AsyncStackFrame of the requested frame type, and GetAsyncFrames keeps
 * only those.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async
{
    public class CallStack
    {
        public CallStack(long threadId,[NotNull] IReadOnlyList<IStackFrame> stackFrames)
        {
            ThreadId = threadId;
            StackFrames = stackFrames;
        }

        public long ThreadId { get; }
        
        [NotNull]
        public IReadOnlyList<IStackFrame> StackFrames { get; }

        [NotNull]
        public IEnumerable<IStackFrame<TFrame>> GetPhysicalFrames<TFrame>()
        {
            // Filtering is lazy. Each frame that passes must implement IStackFrame<TFrame>,
            // because Cast checks every element while the result is enumerated.
            return StackFrames.Where(x => x is not AsyncStackFrame<TFrame>).Cast<IStackFrame<TFrame>>();
        }

        [NotNull]
        public IEnumerable<AsyncStackFrame<TFrame>> GetAsyncFrames<TFrame>()
        {
            return StackFrames.Where(x => x is AsyncStackFrame<TFrame>).Cast<AsyncStackFrame<TFrame>>();
        }
    }
}
