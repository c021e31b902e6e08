/*
 * Wraps the frames of one thread in session-timestamped values. The physical frames are read from
 * the thread's adapter and each is wrapped in a StackFrame that knows its index. The async frames
 * are then derived from those wrapped frames, so reading AsyncFrames also builds Frames first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.CallStacks
{
    /// <summary>
    /// A thread's call stack: the frames its physical adapter enumerates, then the async frames the session finds above them.
    /// Both are read again once the session has run.
    /// </summary>
    public class CallStack<TThread, TFrame> : ICallStack<TFrame>
    {
        private readonly IThread<TThread> myThread;
        private readonly IStackFrameServicesFacade<TFrame> myFrameServices;
        private readonly TimestampedValue<IReadOnlyList<IStackFrame<TFrame>>> myFrames;
        private readonly TimestampedValue<IReadOnlyList<IStackFrame<TFrame>>> myAsyncFrames;

        public CallStack(IThread<TThread> thread, IDebuggerSession session, IStackFrameServicesFacade<TFrame> frameServices)
        {
            myThread = thread;
            myFrameServices = frameServices;
            // Each raw frame keeps its position, with index 0 as the top frame; StackFrame finds
            // its caller at index plus one in this same list.
            myFrames = session.CreateTimestampedValue<IReadOnlyList<IStackFrame<TFrame>>>(() =>
                RawFrames.Select((frame, index) => (IStackFrame<TFrame>) new StackFrame<TFrame>(this, frame, index, myFrameServices)).ToList());
            // The provider starts from the physical Frames and gets an empty array as its second
            // argument. With no provider the result is an empty list, never null.
            myAsyncFrames = session.CreateTimestampedValue<IReadOnlyList<IStackFrame<TFrame>>>(() =>
                myFrameServices.AsyncFramesProvider?.GetAsyncFrames(Frames, new IStackFrame<TFrame>[0], CancellationToken.None).ToList<IStackFrame<TFrame>>()
                ?? new List<IStackFrame<TFrame>>());
        }

        /// <summary>
        /// The cast works only when the thread is a DebuggerThread whose physical adapter also
        /// implements IFrameEnumerator. Any other thread throws InvalidCastException here, and both
        /// RawFrames and PhysicalTopFrame depend on it.
        /// </summary>
        private IFrameEnumerator<TFrame> Enumerator => (IFrameEnumerator<TFrame>) ((DebuggerThread<TThread>) myThread).PhysicalAdapter;

        public IThread Thread => myThread;

        public IReadOnlyList<IStackFrame<TFrame>> Frames => myFrames.Value;

        /// <summary>
        /// Null when the enumerator reports no frames.
        /// </summary>
        public IStackFrame<TFrame> TopFrame => Frames.FirstOrDefault();

        Client.CallStacks.IStackFrame Client.CallStacks.ICallStack.TopFrame => TopFrame;

        /// <summary>
        /// Not cached: each read asks the engine again, unlike Frames.
        /// </summary>
        public IReadOnlyList<TFrame> RawFrames => Enumerator.EnumerateFrames();

        public IReadOnlyList<IStackFrame<TFrame>> AsyncFrames => myAsyncFrames.Value;

        TFrame ICallStack<TFrame>.PhysicalTopFrame => Enumerator.GetTopFrame();
    }
}
