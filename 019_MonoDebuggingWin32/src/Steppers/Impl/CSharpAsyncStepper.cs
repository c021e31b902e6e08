/*
 * Extends step into, over and out so that stepping through a C# async method continues past an
 * await instead of leaving the debugger in framework code. TryStep reads the method's async
 * stepping data. If an await's yield point is still ahead in the current line, it narrows the step
 * range to end there. If the step would cross a yield, it arms a breakpoint at the matching resume
 * offset and records the state machine object's id. When leaving a MoveNext method, it makes the
 * task notify the debugger on wait completion and breaks in NotifyDebuggerOfWaitCompletion.
 * TryHandleBreakpoint consumes either breakpoint and issues the follow-up step, using the
 * breakpoint fields and recorded id shared with the arming code.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Metadata.Utils;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.TypeSystem.KnownTypes;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CSharpAsyncStepper : IBreakpointHandler, IAdditionalStepper<ICorThread, CorStepContext>,
    IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;
    private readonly CorStepper myCorStepper;
    private readonly ILogger myLogger;
    /// <summary>
    /// Breakpoint at an await's resume offset; set by TryStep and cleared by TryHandleBreakpoint
    /// when the same state machine instance hits it.
    /// </summary>
    private ICorDebugFunctionBreakpoint myAsyncResumeBreakpoint;
    /// <summary>
    /// Breakpoint at entry of the task's NotifyDebuggerOfWaitCompletion; set when stepping out of a
    /// MoveNext method and cleared on its first hit.
    /// </summary>
    private ICorDebugFunctionBreakpoint myTaskNotifyWaitBreakpoint;
    /// <summary>
    /// Unique id of the state machine ('this' of the frame) when the resume breakpoint was armed,
    /// so hits from other instances of the same async method can be told apart.
    /// </summary>
    private long? myStateMachineObjectIdBeforeStep;

    public CSharpAsyncStepper(CorDebuggerSession session, CorStepper corStepper, ILogger logger)
    {
      mySession = session;
      myCorStepper = corStepper;
      myLogger = logger;
    }

    public int Priority => 100;

    /// <summary>
    /// Returns true when it has taken over the step, by starting a range step or arming a
    /// breakpoint and resuming the process; false lets other steppers handle it.
    /// </summary>
    private bool TryStep(CorStepContext stepContext, bool isInto)
    {
      AsyncMethodSteppingInformationData methodSteppingInfo = stepContext.Method?.AsyncMethodSteppingInformation;
      if (!stepContext.CurrentSequencePoint.HasValue)
        return false;
      // The sequence point is a value copy, so narrowing endOffset below changes only the range
      // passed to StepRange.
      var range = stepContext.CurrentSequencePoint.Value;
      if (methodSteppingInfo != null)
      {
        // YieldOffsets, ResumeOffsets and ResumeMethods are parallel arrays, one entry per await.
        for (var i = 0; i < methodSteppingInfo.YieldOffsets.Length; i++)
        {
          int yieldOffset = methodSteppingInfo.YieldOffsets[i];
          int resumeOffset = methodSteppingInfo.ResumeOffsets[i];
          // An await matters only if its yield offset lies in [startOffset, endOffset) of the
          // current line and its resume offset is not behind the current IL offset; e.g. range
          // 10..30, yield 20, resume 40, current 12 qualifies.
          if (yieldOffset < range.startOffset || yieldOffset >= range.endOffset ||
              resumeOffset < stepContext.CurrentIlOffset)
            continue;
          // Yield still ahead: step only up to it, so with range 10..30 and yield 20 the step
          // range becomes 10..20; the next step from offset 20 then takes the resume-breakpoint
          // path.
          if (yieldOffset > stepContext.CurrentIlOffset)
          {
            range.endOffset = (uint) yieldOffset;
            stepContext.Stepper.StepRange(isInto, new[] { range });
            mySession.ThreadsManager.ContinueWithTimeStamp();
            return true;
          }

          MetadataToken resumeMethod = methodSteppingInfo.ResumeMethods[i];
          // Skip arming a breakpoint on the very resume point in the same method that execution is
          // already at.
          if (resumeOffset == stepContext.CurrentIlOffset && resumeMethod.Value == stepContext.MethodToken)
            continue;
          // The resume offset belongs to ResumeMethods[i], resolved in the current module; an
          // await whose method or IL code can't be found is skipped.
          ICorDebugCode str = stepContext.Module?.GetFunctionFromToken(resumeMethod.Value)?.GetILCode();
          if (str == null)
            continue;
          str.CreateBreakpoint((uint) resumeOffset, out myAsyncResumeBreakpoint)
             .AssertSucceeded("Can't set resume breakpoint");
          myAsyncResumeBreakpoint.Activate(true);
          // Remember which state machine object is being stepped so TryHandleBreakpoint can ignore
          // other invocations.
          myStateMachineObjectIdBeforeStep = GetThisObjectUniqueId(stepContext.Thread);
          mySession.ThreadsManager.ContinueWithTimeStamp();
          return true;
        }
      }

      // Fallback when no await applies: inside a state machine MoveNext whose sequence point end
      // offset is uint.MaxValue, use the same wait-completion breakpoint as step out.
      return range.endOffset == uint.MaxValue &&
             stepContext.Function is {} && stepContext.Function.IsStateMachineMoveNextMethod(mySession) &&
             SetNotifyDebuggerOfWaitCompletionBreakpoint(stepContext.Thread);
    }

    /// <summary>
    /// Null when there is no top frame, no 'this', or 'this' has no object role; full invokes are
    /// allowed while fetching it.
    /// </summary>
    [CanBeNull]
    private long? GetThisObjectUniqueId(ICorThread thread)
    {
      IStackFrame frame = mySession.ThreadsManager.GetThread(thread).CallStack.TopFrame;
      if (frame == null)
        return null;
      IFramePhysicalAdapter physicalAdapter = ((IStackFrameInternal) frame).PhysicalAdapter;
      IValueFetchOptions opts = frame.DebuggerSession.EvaluationOptions.AllowFullInvokes(true);
      var reifiedValue = physicalAdapter.GetThis() as IValueReference<ICorValue>;
      return reifiedValue
               ?.GetExactPrimaryRoleSafe<ICorValue, IObjectValueRole<ICorValue>>(opts)
               ?.UniqueId;
    }

    /// <summary>
    /// Only MoveNext methods of state machines are handled; the step out becomes a wait-completion
    /// breakpoint instead of a normal return.
    /// </summary>
    public bool TryStepOut(CorStepContext stepContext)
    {
      ICorDebugFunction function = stepContext.Function;
      return function != null
             && function.IsStateMachineMoveNextMethod(mySession)
             && SetNotifyDebuggerOfWaitCompletionBreakpoint(stepContext.Thread);
    }

    /// <summary>
    /// Reads 'this' (the state machine), its &lt;&gt;t__builder field and the builder's
    /// ObjectIdForDebugger task, and calls SetNotificationForWaitCompletion(true) on that task in
    /// the debuggee. It then breaks in NotifyDebuggerOfWaitCompletion and resumes. Evaluator
    /// failures are traced and other exceptions logged; both return false.
    /// </summary>
    private bool SetNotifyDebuggerOfWaitCompletionBreakpoint(ICorThread thread)
    {
      try
      {
        // Used later only to get the app domain when resolving the Task type's module.
        IStackFrame<ICorFrame> frame = (IStackFrame<ICorFrame>) mySession.ThreadsManager.GetThread(thread).CallStack.TopFrame;
        // Target invocation must be allowed because SetNotificationForWaitCompletion runs in the
        // debuggee.
        IEvaluationOptions opts = mySession.Options.EvaluationOptions.CloneWith(ops => ops.AllowTargetInvoke = true);
        IStackFrame topFrame = mySession.ThreadsManager.GetThread(thread).CallStack.TopFrame;
        if (topFrame == null)
          return false;

        IFramePhysicalAdapter physicalAdapter = ((IStackFrameInternal) topFrame).PhysicalAdapter;
        IValueFetchOptions valueFetchOpts = topFrame.DebuggerSession.EvaluationOptions.AllowFullInvokes(true);
        var reifiedValue = physicalAdapter.GetThis() as IValueReference<ICorValue>;
        IObjectValueRole<ICorValue> stateMachine = reifiedValue
                                                     ?.GetExactPrimaryRoleSafe<ICorValue, IObjectValueRole<ICorValue>>(
                                                       valueFetchOpts);
        IObjectValueRole<ICorValue> builder = stateMachine
                                                ?.GetInstanceFieldReference<ICorValue>("<>t__builder", true)
                                                ?.AsObjectSafe(valueFetchOpts);
        IMetadataTypeLite builderType = builder?.Type;
        // Since && binds tighter than ||, this rejects a missing builder or one that is none of
        // the Task, Task`1, ValueTask or ValueTask`1 builders.
        if (builderType == null
            || builderType.FullName != "System.Runtime.CompilerServices.AsyncTaskMethodBuilder" &&
            builderType.GetGenericTypeDefinition().FullName != "System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1" &&
            builderType.FullName != "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder" &&
            builderType.GetGenericTypeDefinition().FullName !=
            "System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder`1")
          return false;
        IPropertyValueReference<ICorValue> instancePropertyReference =
          builder.GetInstancePropertyReference<ICorValue>("ObjectIdForDebugger", true);
        if (instancePropertyReference == null)
          return false;

        ICorValue objectIdValue = instancePropertyReference.GetValue(topFrame.DebuggerSession.EvaluationOptions);
        // Resolves Task in the frame's app domain, wraps the task object and calls
        // SetNotificationForWaitCompletion(true) on it.
        mySession.TypeUniverse
                 .KnownTypes.ForDomain(topFrame.GetAppDomainId())
                 .GetTaskType(null)
                 .Instance(topFrame, opts, objectIdValue)
                 .SetNotificationForWaitCompletion(true)
                 .Call(topFrame, opts);
        // The Task type's module and metadata are needed to find NotifyDebuggerOfWaitCompletion by
        // name; the first method with that name is used.
        ICorDebugType field = ((CorReifiedType) mySession.TypeUniverse.KnownTypes
                                                     .ForDomain(topFrame.GetAppDomainId()).GetTaskType(null).ReifiedType).CorType;
        ICorDebugModule typeModule = CorMetadataUtil.GetCorTypeModule(field, mySession, frame.GetCorAppDomain());
        var metadataType = MetadataUtil.GetTypeInfoForMetadataType(CorMetadataUtil.GetMetadataType(field, mySession));
        var method = metadataType?.GetMethods()
                                .FirstOrDefault(candidate => candidate.Name == "NotifyDebuggerOfWaitCompletion");
        if (method == null)
          return false;

        // Function breakpoint with no offset, so it fires on entry.
        typeModule.GetFunctionFromToken(method.Token.Value)
                  .CreateBreakpoint(out myTaskNotifyWaitBreakpoint)
                  .AssertSucceeded("Can't activate task wait breakpoint");
        myTaskNotifyWaitBreakpoint.Activate(true);
        mySession.ThreadsManager.ContinueWithTimeStamp();
        return true;
      }
      catch (EvaluatorException e)
      {
        if (myLogger.IsTraceEnabled())
          myLogger.Trace(
            $"Failed to make invocation in SetNotifyDebuggerOfWaitCompletionBreakpoint: {e.Message}");
        return false;
      }
      catch (Exception ex)
      {
        myLogger.Error(ex, "Exception in SetNotifyDebuggerOfWaitCompletionBreakpoint()");
        return false;
      }
    }

    /// <summary>
    /// Returns false for breakpoints this stepper doesn't own, so other handlers get them.
    /// </summary>
    public bool TryHandleBreakpoint(ICorThread thread, ICorDebugBreakpoint breakpoint)
    {
      if (breakpoint == myAsyncResumeBreakpoint)
      {
        long? currUid = GetThisObjectUniqueId(thread);
        // A hit from a different state machine instance is declined and the breakpoint stays
        // armed; with no recorded id any instance is accepted.
        if (myStateMachineObjectIdBeforeStep != null && myStateMachineObjectIdBeforeStep != currUid)
          return false;

        // Disarm before stepping, so the same resume point doesn't stop again.
        myStateMachineObjectIdBeforeStep = null;
        myAsyncResumeBreakpoint.Activate(false);
        myAsyncResumeBreakpoint = null;
        Frames.ICorFrame frame = thread.CorDebugThread.GetActiveFrame().ToCorFrame(mySession.DebugKind);
        if (frame == null)
          return false;

        ICorDebugFunction function = frame.GetFunction();
        ICorDebugModule debugModule = function.GetModule();
        IModuleSymbols moduleSymbols = mySession.GetModuleSymbols(debugModule);
        var symbolsSourceType = SymbolsSourceType.Auto;
        if (moduleSymbols == null ||
            moduleSymbols.GetSymbolMethod(function, symbolsSourceType) == null)
          return false;

        IManagedSequencePoint sequencePoint =
          FrameUtil.GetSequencePoint(frame, moduleSymbols, symbolsSourceType, true, false);
        // An extra step over is issued only when the resume location is a hidden sequence point;
        // otherwise, or when symbols are missing, false is returned.
        if (sequencePoint == null || !sequencePoint.IsHidden)
          return false;

        myCorStepper.StepOver(
          CorStepContext.CreateStepContext(mySession, thread, myCorStepper.GetTempStepper(thread)));
        return true;
      }

      if (breakpoint != myTaskNotifyWaitBreakpoint)
        return false;

      // Disarm and step into from the notification method using a temporary stepper.
      myTaskNotifyWaitBreakpoint.Activate(false);
      myTaskNotifyWaitBreakpoint = null;
      myCorStepper.StepInto(CorStepContext.CreateStepContext(mySession, thread, myCorStepper.GetTempStepper(thread)));
      return true;
    }

    /// <summary>
    /// Acts only on methods marked with AsyncStateMachineAttribute; all others get None.
    /// </summary>
    public StepHandleResult TryStepComplete(CorAfterStepState state, ThreadSteppingState steppingState)
    {
      MethodSpecification methodInfo = state.MethodInfo;
      if (methodInfo == null)
        return StepHandleResult.None;

      if (methodInfo.Method?.HasAttributeOfTypes(typeof(AsyncStateMachineAttribute)) != true)
        return StepHandleResult.None;

      myLogger.Trace($"{methodInfo} is async entry point");
      // A step that ended for any reason other than STEP_CALL stops in the leaf frame and ignores
      // breakpoints; after a call into the method, an extra step is awaited.
      if (state.StepReason != CorDebugStepReason.STEP_CALL)
        return StepHandleResult.StopOnLeafFrame | StepHandleResult.IgnoreBreakpoints;

      return StepHandleResult.WaitForExtraStep;
    }

    public bool TryStepInto(CorStepContext stepContext)
    {
      // Step into and step over share TryStep; isInto is passed through to StepRange.
      return TryStep(stepContext, true);
    }

    public bool TryStepOver(CorStepContext stepContext)
    {
      return TryStep(stepContext, false);
    }
  }
}
