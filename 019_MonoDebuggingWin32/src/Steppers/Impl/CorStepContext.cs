/*
 * Holds the position of a thread at the moment a step begins, in a form the shared stepping code
 * can accept. CreateStepContext gathers the values through StepperUtils.GetStepProperties, the
 * same source CorAfterStepState uses, and discards the method specification.
 * CorAfterStepState.CreateStepContext calls the public constructor directly with values it has
 * already captured. The thread id is read once at construction, so GetThreadId does not touch the
 * thread again.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    public class CorStepContext : StepContext<ICorThread>
    {
        [NotNull]
        public CorDebuggerSession Session { get; }

        [NotNull]
        public ICorDebugStepper Stepper { get; }

        /// <summary>
        /// Unlike the after-step state, the process is allowed to be null here.
        /// </summary>
        [CanBeNull]
        public ICorDebugProcess Process { get; }

        [CanBeNull]
        public ICorFrame Frame { get; }

        [CanBeNull]
        public ICorDebugFunction Function { get; }

        [CanBeNull]
        public ICorDebugModule Module { get; }

        [CanBeNull]
        public Debugger.Common.ManagedSymbols.IManagedSymbolMethod Method { get; }

        public uint MethodToken { get; }
        
        public uint CurrentIlOffset { get; }

        /// <summary>
        /// Null when no sequence point is known for the current offset.
        /// </summary>
        public COR_DEBUG_STEP_RANGE? CurrentSequencePoint { get; }

        /// <summary>
        /// Copied from the thread in the constructor, so the id stays fixed for the life of this
        /// context.
        /// </summary>
        private readonly uint myThreadId;
        
        public static CorStepContext CreateStepContext(
            [NotNull] CorDebuggerSession session,
            [NotNull] ICorThread thread,
            [NotNull] ICorDebugStepper stepper)
        {
            // The sixth element, the method specification, is not kept because this context has no
            // field for it.
            var (process, frame, function, module, method, _, methodToken, currentIlOffset, currentSequencePoint) =
                StepperUtils.GetStepProperties(session, thread);

            return new CorStepContext(session, thread, stepper, process, frame, function, module, method, methodToken, currentIlOffset, currentSequencePoint);
        }

        public CorStepContext(
            [NotNull] CorDebuggerSession session,
            [NotNull] ICorThread thread,
            [NotNull] ICorDebugStepper stepper,
            [CanBeNull] ICorDebugProcess process,
            [CanBeNull] ICorFrame frame,
            [CanBeNull] ICorDebugFunction function,
            [CanBeNull] ICorDebugModule module,
            [CanBeNull] Debugger.Common.ManagedSymbols.IManagedSymbolMethod method,
            uint methodToken,
            uint currentIlOffset,
            COR_DEBUG_STEP_RANGE? currentSequencePoint)
            : base(thread)
        {
            Session = session;
            Stepper = stepper;
            Process = process;
            Frame = frame;
            Function = function;
            Module = module;
            Method = method;
            MethodToken = methodToken;
            CurrentIlOffset = currentIlOffset;
            // The id is read here so that later calls to GetThreadId need only this stored value.
            myThreadId = thread.ThreadId;
            CurrentSequencePoint = currentSequencePoint;
        }

        public override long GetThreadId()
        {
            return myThreadId;
        }
    }
}
