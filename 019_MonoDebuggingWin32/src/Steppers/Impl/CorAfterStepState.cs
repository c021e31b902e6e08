/*
 * Captures the position and step reason of a thread when a debugger stepper stops, so that the
 * shared stepping logic can decide what to do next. The constructor fills the frame, function,
 * module, method, IL offset and sequence point in one call to StepperUtils.GetStepProperties. The
 * remaining members answer the base class's questions from these fields: whether the stop is
 * usable, whether to keep stepping through the method, which call stack lies below it, and whether
 * it was a step in or a step out. CreateStepContext passes the captured values on to a
 * CorStepContext for the next step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
    public class CorAfterStepState : AfterStepState<ICorThread, CorStepContext>
    {
        [NotNull]
        private readonly CorDebuggerSession mySession;

        [NotNull]
        private readonly ICorThread myThread;

        [NotNull]
        public readonly ICorDebugStepper Stepper;

        public readonly CorDebugStepReason StepReason;

        [NotNull]
        public readonly ICorDebugProcess Process;

        [CanBeNull]
        public readonly ICorFrame Frame;

        [CanBeNull]
        public readonly ICorDebugFunction Function;

        [CanBeNull]
        public readonly ICorDebugModule Module;

        /// <summary>
        /// Metadata view of the stopped method. ContinueOnStepIn, ShouldStepThrough and the
        /// presentation methods rely on it, and CreateStepContext does not pass it on.
        /// </summary>
        [CanBeNull]
        public readonly MethodSpecification MethodInfo;

        [CanBeNull]
        public readonly IManagedSymbolMethod Method;

        /// <summary>
        /// Raw metadata token of the stopped method, as returned with the other step properties.
        /// </summary>
        public readonly uint MethodToken;

        public readonly uint CurrentIlOffset;

        /// <summary>
        /// Null when no sequence point is known for the current offset.
        /// </summary>
        public readonly COR_DEBUG_STEP_RANGE? CurrentSequencePoint;

        public static CorAfterStepState CreateState(
            [NotNull] CorDebuggerSession session,
            [NotNull] ICorThread thread,
            [NotNull] ICorDebugStepper stepper,
            CorDebugStepReason stepReason)
        {
            return new CorAfterStepState(session, thread, stepper, stepReason);
        }

        internal CorAfterStepState(
            [NotNull] CorDebuggerSession session,
            [NotNull] ICorThread thread,
            [NotNull] ICorDebugStepper stepper,
            CorDebugStepReason stepReason)
            : base(session.ThreadsManager.GetThread(thread))
        {
            StepReason = stepReason;
            (mySession, myThread, Stepper) = (session, thread, stepper);
            (this.Process, Frame, Function, Module, Method, MethodInfo, MethodToken, CurrentIlOffset, CurrentSequencePoint)
                = StepperUtils.GetStepProperties(mySession, thread);
        }

        public override bool HasQueuedCallbacks(ICorThread thread)
        {
            return Process.HasQueuedCallbacks(thread.CorDebugThread);
        }

        public override bool IsValid()
        {
            // Every other member that reads position data assumes this check passed, because a
            // missing frame leaves the remaining position fields without a source.
            return Frame != null;
        }

        public override bool ContinueOnStepIn()
        {
            // A missing specification or method gives false, so an unresolved method never makes
            // the stepper continue.
            return MethodInfo?.Method?.HasAttributeOfTypes(typeof(DebuggerStepperBoundaryAttribute)) ?? false;
        }

        public override bool ShouldStepThrough()
        {
            // Without a method specification the method is never stepped through.
            return MethodInfo != null && MetadataUtil.ShouldStepThrough(MethodInfo);
        }

        public override long GetThreadId()
        {
            return myThread.ThreadId;
        }

        public override IEnumerable<CallStackElementShortInfo> EnumerateCallStackElements()
        {
            // The walker type comes from the session's debug kind, so the shape of the returned
            // stack follows that option.
            return mySession.StackWalkerFactory
                .CreateStackWalker(mySession.Options.DebugKind.ToWalkerType())
                .Walk(myThread.CorDebugThread)
                .SelectNotNull(frame =>
                {
                    try
                    {
                        // Frames that are not IL frames, such as native ones, are dropped from the
                        // result.
                        if (frame.QI<ICorDebugILFrame>() is not {} ilFrame)
                            return null;

                        if (frame.GetFunctionSafe() is not {} function)
                            return null;

                        // Only the IL offset is used; the mapping result that describes how the
                        // instruction pointer maps to IL is discarded.
                        var (ilOffset, _) = ilFrame.GetIPAndMappingResult();
                        var methodToken = function.GetToken();
                        // If the module has no metadata, or its assembly cannot be read, the chain
                        // gives null and the element is still returned, but without a method name.
                        var specification = mySession.AppDomainsManager
                            .GetOrCreateModuleInfo(function.GetModule())
                            .Metadata?
                            .MetadataAssembly?
                            .Internals
                            .GetMethodFromToken(new MetadataToken(methodToken));

                        return new CallStackElementShortInfo(methodToken, ilOffset, specification?.Method?.Name);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one frame only drops that frame, so the rest of the stack
                        // is still enumerated.
                        Logger.Error(ex, "Failed to process stack frame");
                        return null;
                    }
                });
        }

        public override bool IsStepOut()
        {
            // STEP_RETURN means the stepper stopped after leaving the previous method.
            return StepReason == CorDebugStepReason.STEP_RETURN;
        }

        public override bool IsStepIn()
        {
            // STEP_CALL means the stepper stopped after entering a called method.
            return StepReason == CorDebugStepReason.STEP_CALL;
        }

        public override CorStepContext CreateStepContext()
        {
            return new CorStepContext(
                mySession,
                Thread.Thread,
                Stepper,
                Process,
                Frame,
                Function,
                Module,
                Method,
                MethodToken,
                CurrentIlOffset,
                CurrentSequencePoint);
        }

        public override string ToString()
        {
            // The doubled braces print literal braces around Method, for example Method: {...}.
            return $"Thread Id: {Thread.Id}, " +
                   $"Reason: {StepReason}, " +
                   $"Method Specification: {MethodInfo}, " +
                   $"Current IL Offset: {CurrentIlOffset}, " +
                   $"Method: {{{Method}}}";
        }

        /// <summary>
        /// Combines the method and the IL offset, so a method at offset 12 prints as
        /// "&lt;method&gt;, 12"; without a method specification the text is "&lt;unknown&gt;".
        /// </summary>
        public override string GetMethodPositionPresentation()
        {
            var declaredType = MethodInfo?.Method;
            if (declaredType != null)
            {
                return $"{declaredType}, {CurrentIlOffset}";
            }

            return "<unknown>";
        }
    }
}
