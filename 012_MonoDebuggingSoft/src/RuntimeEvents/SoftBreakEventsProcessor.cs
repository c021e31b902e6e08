/*
 * Decides, for each break-type event from the Mono soft debugger (exception, breakpoint, step or
 * user break), whether to resume the debuggee or report a stop to the session. HandleBreakEventSet
 * dispatches on the event type. Exceptions go through catchpoint lookup, validation and handler
 * checks. Breakpoints go through the injected handlers, a set-next-statement redo check and method
 * filtering. Steps are passed to the session stepper. Every reported stop goes through
 * ProcessBreak, which records the stack depth in myCurrentStackDepth for the next redo check. The
 * exception path puts the exception into Session.ActiveExceptionsByThread and removes it again on
 * each path that resumes instead of stopping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.Exceptions;
using Mono.Debugging.Soft.Steppers;
using Mono.Debugging.Soft.Threads;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>
  /// Session component for the soft debugger type; the [Injected] properties supply the session,
  /// the thread and event managers, and the handler lists consulted below.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftBreakEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SoftBreakEventsProcessor>();

    /// <summary>
    /// Frame count of the call stack at the last reported stop, written only by ProcessBreak and 0
    /// before the first stop. HandleBreakEventSet compares it with the live frame count to tell
    /// whether a breakpoint hit is the same step being replayed after set-next-statement.
    /// </summary>
    private int myCurrentStackDepth;

    [Injected]
    public SoftDebuggerSession Session { get; protected internal set; }

    [Injected]
    public SoftThreadsManager ThreadsManager { get; protected internal set; }

    [Injected]
    public SoftRuntimeEventsManager RuntimeEventsManager { get; protected internal set; }


    /// <summary>
    /// Each handler gets a chance at a breakpoint event in enumeration order; the first one
    /// returning true makes the session resume and the rest are not asked.
    /// </summary>
    [Injected]
    internal IEnumerable<IBreakpointHandler> BreakpointHandlers { get; set; }
    /// <summary>
    /// Handlers that can suppress a break on an unhandled exception; if one throws, the error is
    /// logged and the next one is tried.
    /// </summary>
    [Injected]
    internal IEnumerable<ISoftDebuggerUnhandledExceptionHandler> UnhandledExceptionHandlers { get; set; }
    /// <summary>
    /// Same as the unhandled list, but consulted for handled exceptions when the catchpoint asks to
    /// break on user-handled exceptions.
    /// </summary>
    [Injected]
    internal IEnumerable<ISoftDebuggerNonUserHandledExceptionHandler> NonUserHandledExceptionHandlers { get; set; }

    public void HandleBreakEventSet(Event @event, ThreadMirror thread)
    {
      if (Session.HasExited)
        return;
      // While an expression evaluation is running, break events are skipped and the debuggee
      // resumed unless the session asked to stop on breakpoints during evaluation; in that case
      // the debuggee timestamp is bumped below.
      if (Session.IsEvaluating && !Session.NeedStopOnBreakpoint)
      {
        ourLogger.Trace("The current evaluation was aborted, so we skip the break event");
        Session.Resume();
        return;
      }

      if (Session.NeedStopOnBreakpoint)
        Session.IncrementDebuggeeTimestamp();

      ThreadMirror threadMirror = @event.Thread;
      ourLogger.Trace($"Break event is triggered on thread {threadMirror.GetDebuggerThread(Session)}");

      // Lazy so the call stack is only fetched by branches that need it; paths that resume early
      // never build it. CurrentAddress is -1 when the top frame is not a soft-debugger frame.
      var backtraceInfo = new Lazy<BacktraceInfo>(() =>
      {
        ICallStack callStack = Session.ThreadsManager.GetThread(threadMirror).CallStack;
        IStackFrame<StackFrame> topFrame = callStack.TopFrame as IStackFrame<StackFrame>;
        int currentAddress = topFrame?.Frame.ILOffset ?? -1;
        return new BacktraceInfo(callStack, topFrame, currentAddress);
      });

      // The returned step request, possibly null, is used only by the redo check in the breakpoint
      // case.
      StepEventRequest stepEventRequest = Session.DisableStepRequestIfNeeded();

      ourLogger.WhenTrace()?.Log($"Updated current_thread: {ThreadsManager.CurrentThread?.Id ?? -1}");
      // Read and cleared before dispatch, so a stored set-next-statement offset affects only the
      // first break event after it, whatever that event's type.
      int? setNextStatementIlOffset = Session.LastSetNextStatementIlOffset; // cache and remove value
      Session.LastSetNextStatementIlOffset = null;
      switch (@event.EventType)
      {
        case EventType.Exception:
          ProcessException(@event, thread, threadMirror, backtraceInfo);
          break;
        case EventType.Breakpoint:
          var breakpointEvent = (BreakpointEvent)@event;
          foreach (var breakpointHandler in BreakpointHandlers)
          {
            if (!breakpointHandler.HandleBreakpoint(breakpointEvent))
              continue;

            Session.Resume();
            return;
          }

          // A true result from the shared utility is handled like a handler claiming the event:
          // resume without reporting.
          if (SoftBreakEventsUtil.HandleBreakpoint(Session, threadMirror, breakpointEvent.Request))
          {
            Session.Resume();
            return;
          }

          // A request the breakpoints manager does not know gives null here, and the debuggee
          // simply resumes.
          var breakEventInfo = Session.BreakpointsManager.GetBreakEventInfo(@event.Request);
          if (breakEventInfo == null)
          {
            Session.Resume();
            return;
          }

          // All five checks must hold for the hit to count as the current step being replayed.
          // Example: set-next-statement moved thread 5 to IL offset 0x10 while stepping, and a
          // bound breakpoint at 0x10 then fires on thread 5 with the same frame count as the last
          // stop; the step is reissued and no breakpoint stop is reported.
          if (stepEventRequest != null &&
              threadMirror.Id == stepEventRequest.Thread.Id &&
              breakEventInfo.BindingBreakEvents.OfType<SoftDebuggerBindingBreakpointRequest>()
                            .FirstOrDefault(x => x.Offset == backtraceInfo.Value.CurrentAddress) != null &&
              myCurrentStackDepth == threadMirror.GetFrames().Length &&
              setNextStatementIlOffset == backtraceInfo.Value.CurrentAddress)
          {
            RedoCurrentStep(stepEventRequest);
            break;
          }

          var breakEvent = breakEventInfo.BreakEvent;
          // Breakpoints marked NonUserBreakpoint skip the attribute and assembly filtering in
          // IgnoreBreakpoint.
          if (!breakEvent.NonUserBreakpoint &&
              backtraceInfo.Value.TopFrame != null &&
              IgnoreBreakpoint(backtraceInfo.Value.TopFrame.Frame.Method))
          {
            Session.Resume();
            break;
          }

          // Notifies listeners that a stop happened during an evaluation before the stop itself is
          // reported.
          if (Session.NeedStopOnBreakpoint)
            Session.OnBreakOnEvaluation.Fire(Unit.Instance);

          ProcessBreak(backtraceInfo.Value.CallStack, TargetEventType.TargetHitBreakpoint, breakEvent, thread);
          break;
        case EventType.Step:
          var stepRequest = @event.Request as StepEventRequest;
          ProcessStep(
            stepRequest,
            threadMirror,
            backtraceInfo.Value.CallStack,
            backtraceInfo.Value.TopFrame);
          break;
        case EventType.UserBreak:
          if (Session.NeedStopOnBreakpoint)
            Session.OnBreakOnEvaluation.Fire(Unit.Instance);

          ProcessBreak(backtraceInfo.Value.CallStack, TargetEventType.TargetInterrupted, null, thread);
          break;
        default:
          // Any other event type is a hard error; the message names the event's CLR type, not its
          // EventType value.
          throw new Exception($"Break event set had unexpected event type {@event.GetType()}");
      }
    }
    /// <summary>
    /// Keeps the exception as the thread's active exception, then resumes unless a matching
    /// catchpoint exists and passes validation. Unhandled exceptions are reported here directly,
    /// and handled ones are passed on.
    /// </summary>
    private void ProcessException(
      Event @event, ThreadMirror thread, ThreadMirror threadMirror, Lazy<BacktraceInfo> backtraceInfo
    )
    {
      var exceptionEvent = (ExceptionEvent)@event;
      ObjectMirror exception = exceptionEvent.Exception;
      if (exception == null)
      {
        ourLogger.Error("Received exception event, but exception is null. Continue process");
        Session.Resume();
        return;
      }

      ourLogger.WhenTrace()?.Log("Received exception: " + exception.Type.FullName);
      // Computed before the catchpoint search because both validation and the event args depend on
      // it.
      bool exceptionOccursInUserCode = ExceptionInUserCode(exceptionEvent);
      long sessionId = threadMirror.GetDebuggerThread(Session).Id;
      // Keyed by the debugger-side thread id; every resume path below removes this entry again.
      Session.ActiveExceptionsByThread[sessionId] = exception;
      Catchpoint catchpoint = FindCatchpoint(exceptionEvent);

      if (catchpoint == null)
      {
        Session.ActiveExceptionsByThread.Remove(sessionId);
        Session.Resume();
        return;
      }

      // A non-empty string means the catchpoint's source or handler conditions reject this hit;
      // the string is logged as the reason.
      var validationResult = BreakEventsUtil.ValidateCatchpointSourceAndHandlerConditions(catchpoint, exceptionOccursInUserCode);
      if (!string.IsNullOrEmpty(validationResult))
      {
        ourLogger.Trace(validationResult);
        Session.ActiveExceptionsByThread.Remove(sessionId);
        Session.Resume();
        return;
      }

      // Only events raised by the session's dedicated unhandled-exception request count as
      // unhandled; everything else follows the handled path.
      bool isUnhandled = @event.Request == Session.UnhandledExceptionRequest;
      if (isUnhandled)
      {
        var eventArgs = GetUnhandledExceptionEventArgs(exception, exceptionOccursInUserCode, catchpoint);
        if (eventArgs == null)
        {
          Session.ActiveExceptionsByThread.Remove(sessionId);
          Session.Resume();
          return;
        }

        ProcessBreak(backtraceInfo.Value.CallStack, eventArgs, catchpoint, thread);
        return;
      }

      GetHandledExceptionEventArgs(thread, backtraceInfo, exception, exceptionOccursInUserCode, sessionId, catchpoint);
    }
    /// <summary>
    /// Returns nothing: it either reports an ExceptionThrown stop through ProcessBreak or removes
    /// the active exception and resumes. A stop needs BreakIfHandledByUserCode, a false result from
    /// ShouldContinueOnHandledCatchpoint and no suppressing handler.
    /// </summary>
    private void GetHandledExceptionEventArgs(
      ThreadMirror thread,
      Lazy<BacktraceInfo> backtraceInfo,
      ObjectMirror exception,
      bool exceptionOccursInUserCode,
      long sessionId,
      Catchpoint catchpoint)
    {
      ourLogger.WhenTrace()?.Log($"Received handled exception of type " + exception.Type.FullName);
      if (catchpoint.BreakIfHandledByUserCode && !BreakEventsUtil.ShouldContinueOnHandledCatchpoint(
            catchpoint, true, ourLogger, Session,
            backtraceInfo.Value.TopFrame, exception.Type.FullName))
      {
        // The first handler returning true suppresses the stop; a throwing handler is logged and
        // skipped, so it never blocks the break.
        foreach (var handler in NonUserHandledExceptionHandlers)
        {
          try
          {
            if (!handler.ShouldContinueOnException(exception))
              continue;
            ourLogger.WhenTrace()?.Log($"Non-user handled exception handler of type {handler.GetType()} " +
                                       $"suppressed break on exception of type " + exception.Type.FullName);

            Session.ActiveExceptionsByThread.Remove(sessionId);
            Session.Resume();
            return;
          }
          catch (Exception e)
          {
            ourLogger.Error(e);
          }
        }

        var eventArgs = new ExceptionTargetEventArgs(
          TargetEventType.ExceptionThrown,
          true,
          exceptionOccursInUserCode,
          catchpoint.ExceptionName,
          true);
        ProcessBreak(backtraceInfo.Value.CallStack, eventArgs, catchpoint, thread);
        return;
      }

      // The log reason is chosen only by the user-code flag, although the resume can also come
      // from the catchpoint settings above.
      ourLogger.WhenTrace()?.Log(exceptionOccursInUserCode
                              ? $"Should continue on exception {exception.Type.FullName}."
                              : "Exception is not in user code, don't need to stop.");
      Session.ActiveExceptionsByThread.Remove(sessionId);
      Session.Resume();
    }

    /// <summary>
    /// Returns null when the break should be skipped, and the caller then removes the active
    /// exception and resumes. The checks run in this order: the VerifyBreakActionOnHit result, then
    /// BreakIfUnhandled, then the unhandled handlers.
    /// </summary>
    [CanBeNull]
    private ExceptionTargetEventArgs GetUnhandledExceptionEventArgs(
      ObjectMirror exception, bool exceptionOccursInUserCode, Catchpoint catchpoint)
    {
      // A true result ends with no break, as the log message states.
      if (catchpoint.VerifyBreakActionOnHit())
      {
        ourLogger.Trace("Catchpoint for unhandled exception is disabled, continue.");
        return null;
      }

      ourLogger.WhenTrace()?.Log("Received unhandled exception of type " + exception.Type.FullName);
      if (!catchpoint.BreakIfUnhandled)
      {
        ourLogger.WhenTrace()?.Log($"Breaking on unhandled " +
                                $"exception {exception.Type.FullName} is disabled, continue.");
        return null;
      }

      foreach (var handler in UnhandledExceptionHandlers)
      {
        try
        {
          if (!handler.ShouldContinueOnException(exception))
            continue;

          ourLogger.WhenTrace()?.Log($"Unhandled exception handler of type {handler.GetType()} " +
                                  $"suppressed break on exception of type " + exception.Type.FullName);
          return null;
        }
        catch (Exception e)
        {
          ourLogger.Error(e);
        }
      }

      var eventArgs = new ExceptionTargetEventArgs(
        TargetEventType.UnhandledException,
        false,
        exceptionOccursInUserCode,
        catchpoint.ExceptionName,
        true);
      return eventArgs;
    }

    /// <summary>
    /// Stores the frame count, may step over a location that has no usable sequence point instead
    /// of stopping, and otherwise fills the args with process, thread and break event before
    /// raising the session's target event.
    /// </summary>
    private void ProcessBreak([NotNull] ICallStack callStack, TargetEventArgs args,
                              [CanBeNull] BreakEvent breakEvent, ThreadMirror thread)
    {
      ourLogger.WhenTrace()?.Log($"Processing break for break event of type {args.Type} " +
                              $"on thread {thread.GetDebuggerThread(Session)}");
      // Set before the possible early return, so the step-over path also updates the depth used by
      // the redo check.
      myCurrentStackDepth = callStack.FrameCount;
      var topFrame = callStack.TopFrame as IStackFrame<StackFrame>;
      // All four conditions are required: a real managed frame, no source found even after path
      // translation, external source debugging enabled and non-user code.
      if (topFrame != null && !topFrame.Frame.IsNativeTransition &&
          !Session.CheckCurrentLocationExists(callStack) &&
          Session.Options.EnableExternalSourceDebug && topFrame.IsNonUserCode())
      {
        ourLogger.WhenTrace()?.Log($"Frame {topFrame.Properties.SourceLocation} is not a native transition, " +
                             "this location doesn't exist (including Path Translation), external source debug is enabled," +
                             $"frame origin = {topFrame.Properties.FrameOrigin}");
        var moduleInfo = Session.AppDomainsManager.GetOrCreateModuleInfo(topFrame.Frame.Method.DeclaringType.Module);
        var sequencePoint = Session.GetManagedSequencePoint(topFrame.Frame, moduleInfo);
        if (sequencePoint == null || sequencePoint.IsHidden)
        {
          ourLogger.WhenTrace()?.Log(sequencePoint == null
            ? "Managed sequence point for location doesn't exist, step over it."
            : "Managed sequence point for location is hidden, step over it.");
          // No stop is reported for this event; a minimal step-over is started on the thread
          // instead.
          Session.Step(StepDepth.Over, StepSize.Min, thread);
          return;
        }

        ourLogger.WhenTrace()?.Log($"Refreshing stack frame {topFrame.Properties.SourceLocation}...");
      }

      // Reached only when a stop is actually reported.
      RuntimeEventsManager.SetEternalSuspendBreakerModeEnabled(false);

      ProcessInfo processInfo = Session.GetProcessInfo();
      IThread<ThreadMirror> softThread = ThreadsManager.GetThread(thread);

      args.Process = processInfo;
      args.Thread = softThread;
      args.BreakEvent = breakEvent;

      Session.OnTargetEvent(args);
    }

    /// <summary>
    /// Convenience overload that wraps a bare event type in plain TargetEventArgs.
    /// </summary>
    private void ProcessBreak([NotNull] ICallStack callStack, TargetEventType eventType,
                              [CanBeNull] BreakEvent breakEvent, ThreadMirror thread)
    {
      ProcessBreak(callStack, new TargetEventArgs(eventType), breakEvent, thread);
    }

    /// <summary>
    /// Reissues a step with the same depth and size on the thread of the original request.
    /// </summary>
    private void RedoCurrentStep(StepEventRequest request)
    {
      StepDepth depth = request.Depth;
      StepSize size = request.Size;
      Session.Step(depth, size, request.Thread);
    }

    /// <summary>
    /// The stepper decides first. When HandleStepComplete returns true, nothing is reported here.
    /// Otherwise the thread becomes active and a StepCompleted stop carries the stepper's log dump
    /// for the thread, which is null without a stepper logger.
    /// </summary>
    private void ProcessStep(StepEventRequest stepRequest,
                             [NotNull] ThreadMirror thread, [NotNull] ICallStack callStack,
                             IStackFrame<StackFrame> frame)
    {
      var afterStepState = new SoftAfterStepState(thread, stepRequest, callStack, frame, Session);
      if (Session.Stepper.HandleStepComplete(thread, afterStepState))
        return;

      ThreadsManager.SetActiveThread(thread);
      var args = new StepCompletedTargetEventArgs(Session.Stepper.StepperLogger?.DumpLog(thread.ThreadId));
      ProcessBreak(callStack, args, null, thread);
    }

    /// <summary>
    /// Events flagged by IsDangerousExceptionEvent count as non-user code whatever the frame; a
    /// missing top frame also gives false.
    /// </summary>
    private bool ExceptionInUserCode(ExceptionEvent ev)
    {
      if (ev.IsDangerousExceptionEvent())
        return false;

      var topFrame = ThreadsManager.GetThread(ev.Thread).CallStack.TopFrame;
      return topFrame != null && topFrame.IsUserCode();
    }

    /// <summary>
    /// Returns true to skip a hit. With ProjectAssembliesOnly, methods outside user assemblies are
    /// skipped. On a VM at version 2.21 or later, the first listed debugger attribute found on the
    /// method decides. Example: ProjectAssembliesOnly off, DebuggerNonUserCode gives false but
    /// DebuggerHidden gives true.
    /// </summary>
    private bool IgnoreBreakpoint(MethodMirror method)
    {
      if (Session.Options.ProjectAssembliesOnly && !Session.IsUserAssembly(method.DeclaringType.Assembly))
        return true;

      if (Session.VirtualMachine.Version.AtLeast(2, 21))
      {
        HashSet<string> enabledChecks = new HashSet<string> {
          "System.Diagnostics.DebuggerHiddenAttribute",
          "System.Diagnostics.DebuggerNonUserCodeAttribute",
          "System.Diagnostics.DebuggerStepperBoundaryAttribute",
          "System.Diagnostics.DebuggerStepThroughAttribute",
        };
        foreach (var attr in method.GetCustomAttributes(false))
        {
          if (!enabledChecks.Contains(attr.Constructor.DeclaringType.FullName))
            continue;

          if (attr.Constructor.DeclaringType.FullName ==
              "System.Diagnostics.DebuggerNonUserCodeAttribute")
            return Session.Options.ProjectAssembliesOnly;
          return true;
        }
      }

      // Inside this block ProjectAssembliesOnly is true, so a DebuggerNonUserCode attribute on the
      // declaring type always returns true.
      if (Session.Options.ProjectAssembliesOnly)
      {
        foreach (CustomAttributeDataMirror attr in method.DeclaringType.GetCustomAttributes(false))
        {
          if (attr.Constructor.DeclaringType.FullName ==
              "System.Diagnostics.DebuggerNonUserCodeAttribute")
            return Session.Options.ProjectAssembliesOnly;
        }
      }

      return false;
    }

    /// <summary>
    /// Picks the catchpoint whose bound type best fits the thrown type, starting from the request's
    /// own exception type as the bound to narrow. Include-subclasses catchpoints need a bound type
    /// that is assignable from the thrown type and assignable to the current most specific type.
    /// Other catchpoints need an exact type match. A later match replaces an earlier one.
    /// </summary>
    [CanBeNull]
    private Catchpoint FindCatchpoint([NotNull] ExceptionEvent exceptionEvent)
    {
      var exceEventRequest = exceptionEvent.Request as ExceptionEventRequest;
      if (exceEventRequest == null)
      {
        ourLogger.Error("Received exception event, but event request is not an ExceptionEventRequest");
        return null;
      }

      var exceptionMirror = exceptionEvent.Exception.Type;
      BreakEventInfo<ModuleMirror> info = null;
      var mostSpecificType = exceEventRequest.ExceptionType;
      foreach (var catchpoint in Session.BreakpointsManager.GetCatchpoints())
      {
        try
        {
          var breakEventInfo = Session.BreakpointsManager.GetBreakEventInfo(catchpoint);
          if (breakEventInfo == null)
            continue;

          // A System.Exception catchpoint that includes subclasses is remembered even if none of
          // its bound types match below.
          if (catchpoint.ExceptionName == "System.Exception" && catchpoint.IncludeSubclasses)
            info = breakEventInfo;
          // A catchpoint on a generic type definition is bound to the concrete thrown type when
          // the names match.
          if (catchpoint.ForGenericType() && catchpoint.ExceptionName == exceptionMirror.GetGenericTypeDefinitionSafe().FullName)
            Session.BreakpointsManager.BindBreakEventsForType(exceptionMirror, exceptionMirror.Module, new BreakEvent[] { catchpoint });
          foreach (var type in breakEventInfo.BindingBreakEvents.OfType<SoftDebuggerBindingCatchpointRequest>()
            .Select(x => x.Type))
          {
            if (catchpoint.IncludeSubclasses)
            {
              // Example: the request type is System.Exception and InvalidOperationException is
              // thrown. A binding for InvalidOperationException passes both checks and becomes the
              // most specific type, so a later binding for System.Exception fails the second
              // check.
              if (!type.IsAssignableFrom(exceptionMirror) ||
                  (mostSpecificType != null &&
                  !mostSpecificType.IsAssignableFrom(type)))
                continue;

              mostSpecificType = type;
              info = breakEventInfo;
              break;
            }

            if (!TypeMirror.EqualityComparer.Equals(type, exceptionMirror))
              continue;

            mostSpecificType = type;
            info = breakEventInfo;
            break;
          }
        }
        catch (Exception ex)
        {
          ourLogger.Error(ex,
            $"Failed to check inheritance info for catchpoint {catchpoint.ExceptionName}: {ex}");
        }
      }

      if (info == null)
      {
        ourLogger.WhenTrace()?.Log("Catchpoint for exception " + exceptionMirror.FullName + " is not found");
        return null;
      }

      // A non-Catchpoint break event is logged as an error and gives null, which the caller treats
      // as no catchpoint.
      var result = info.BreakEvent as Catchpoint;
      if (result == null)
        ourLogger.Error($"Trying to handle catchpoint but actual break event is " +
                     $"{info.BreakEvent}");

      return result;
    }
  }
}
