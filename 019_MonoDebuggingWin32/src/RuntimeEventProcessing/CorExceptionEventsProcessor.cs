/*
 * Decides, for each CLR Exception2 callback, whether the debugger stops the process and raises an
 * exception target event, or lets it run on. OnException2 skips exceptions raised during
 * evaluations, then ShouldBreakOnException looks for an enabled catchpoint matching the exception
 * type or one of its base types. For user-code exceptions on threads that allow interception, it
 * intercepts the exception at the active IL frame and pins the exception value for that thread. It
 * then waits for the ExceptionUnwind2 event, moves the IP back to the throw instruction and stops
 * there. Pinned exceptions are dropped when a frame IP changes, and ExceptionRaised is cleared
 * after every continue.
 */
using System;
using System.Collections.Generic;
using SuppressMessageAttribute = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;
using System.Linq;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Evaluation;
using Mono.Debugging.ExternalProviders;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CallStacks.Exceptions;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExceptionEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CorExceptionEventsProcessor>();

    /// <summary>
    /// Keeps an intercepted exception value pinned, so it can still be read after the runtime has
    /// unwound to the intercepting frame. It also records whether the exception was unhandled and
    /// the IL offset at which to stop.
    /// </summary>
    private class PinnedExceptionInfo : IDisposable
    {
      public bool IsUnhandled { get; }
      public uint ThrowIp { get; }

      /// <summary>
      /// Reads the value through the pinned cookie; it is only valid until Dispose releases the
      /// cookie.
      /// </summary>
      public ICorDebugValue Exception => myValueCookie.Value;

      private PinnedICorDebugValueCookie<ICorDebugValue> myValueCookie;

      public PinnedExceptionInfo([NotNull] ICorDebugValue exception, bool isUnhandled, uint throwIp)
      {
        IsUnhandled = isUnhandled;
        ThrowIp = throwIp;

        myValueCookie = exception.GetPinnedValueCookie();
      }

      public void Dispose()
      {
        myValueCookie.Dispose();
      }
    }

    private readonly Lifetime myLifetime;
    private readonly CorDebuggerSession mySession;

    /// <summary>
    /// Relays ExceptionUnwind2 callbacks to handlers subscribed with AdviseUntil in
    /// ShouldBreakOnException; each handler stays subscribed until it returns true.
    /// </summary>
    private readonly ISignal<CorExceptionUnwind2EventArgs> myOnExceptionUnwind2
      = new Signal<CorExceptionUnwind2EventArgs>();

    /// <summary>
    /// One pinned exception per thread, stored after a successful interception. It tells
    /// ShouldBreakOnException to skip the re-raised exception, and lets GetExceptionForThread
    /// return the original value. Entries are disposed before removal in
    /// InvalidateActiveExceptionForThread.
    /// </summary>
    private readonly Dictionary<ICorDebugThread, PinnedExceptionInfo> myActiveExceptionsByThread
      = new Dictionary<ICorDebugThread, PinnedExceptionInfo>();


    public CorExceptionEventsProcessor(Lifetime lifetime,
      ILogger logger,
      CorDebuggerSession session,
      CorRuntimeEventProcessor eventsProcessor)
    {
      myLifetime = lifetime;
      mySession = session;

      // Any change of a frame IP (for example the user moving the execution point) makes the
      // stored exception for that thread stale, so it is dropped.
      eventsProcessor.OnFrameIPChanged
        .Advise(lifetime, OnFrameIPChanged);

      // ExceptionRaised only describes the current stop, so every continue resets it.
      mySession.AfterContinueCalled.Advise(lifetime, () =>
      {
        ExceptionRaised = false;
      });
    }

    [Injected]
    internal CorExternalCodeInfoProvider ExternalCodeInfoProvider { get; set; }

    [Injected]
    internal IOutputAssembliesProvider OutputAssembliesProvider { get; set; }

    [Injected]
    internal CorExceptionFramesProvider ExceptionFramesProvider { get; set; }

    [Injected]
    public IBreakpointsManager BreakpointsManager { get; protected internal set; }

    /// <summary>
    /// True while the process is stopped, or about to stop, because of an exception; it is set
    /// before the decision and cleared again when the exception is not shown.
    /// </summary>
    public bool ExceptionRaised { get; private set; }

    /// <summary>
    /// This method should be called when Exception2 event occurs.
    /// Determine if debugger should stop on exception or ignore it.
    /// </summary>
    public void OnException2(CorException2EventArgs e)
    {
      ourLogger.Info("Exception processing started.");
      
      ourLogger.WhenTrace()?.Log($"OnException2, event type = {e.EventType}");

      // Exceptions raised inside a debugger evaluation are not shown unless the session wants to
      // stop on breakpoints during evaluation; the process resumes at once.
      if (mySession.IsEvaluating && !mySession.NeedStopOnBreakpoint)
      {
        ourLogger.Warn($"Exception happens on evaluation under lock, continue.");
        ourLogger.Warn($"Current evaluations: [{string.Join(", ", mySession.EvaluationInfos.Select(info => info.EvalDescription))}]");
        e.Continue = true;
        return;
      }
      
      // Assume a stop until proven otherwise, so that ExceptionRaised is already true while the
      // break handlers run.
      e.Continue = false;
      ExceptionRaised = true;

      try
      {
        if (ShouldBreakOnException(e))
          return;
      }
      catch (Exception ex)
      {
        // Any failure in the decision path, including the ArgumentOutOfRangeException for an
        // unknown callback type, falls through and resumes the process instead of leaving it
        // stopped.
        ourLogger.Error(ex, "Failed to execute OnException2Core. Resume process");
      }

      e.Continue = true;
      ExceptionRaised = false;
    }

    public void OnExceptionUnwind2(CorExceptionUnwind2EventArgs e)
    {
      myOnExceptionUnwind2.Fire(e);
    }

    /// <summary>
    /// True only for a catch-handler-found callback with offset -1, and only while the session
    /// wants to stop on breakpoints.
    /// </summary>
    private bool IsCorDebugExceptionHandlerInAllowBreakpointsMode(CorException2EventArgs e)
    {
      return mySession.NeedStopOnBreakpoint
             && e.EventType == CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND
             && e.Offset == -1;
    }

    [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
    private bool ShouldBreakOnException(CorException2EventArgs e)
    {
      var corDebugThread = e.Thread;
      if (corDebugThread == null)
      {
        ourLogger.Error("CorException2EventArgs should contain information about thread");
        return false;
      }

      // The flag is read before the entry may be invalidated just below. The current event is
      // therefore still skipped, while the next exception on this thread starts fresh.
      bool hasStoppedAtThisException = myActiveExceptionsByThread.TryGetValue(corDebugThread, out var newExceptionInfo);
      // A stored handled exception whose catch handler is now found again, or which has become
      // unhandled, is stale. It is released here, whereas a stored unhandled exception is kept.
      if (newExceptionInfo is {IsUnhandled: false} && (e.EventType == CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND || e.EventType == CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED))
      {
        ourLogger.Trace("Invalidate exception for thread, because exception should skip");
        InvalidateActiveExceptionForThread(corDebugThread);
      }
      
      // Null for first-chance callbacks and whenever no catchpoint wants a stop, so most
      // exceptions end here with the process continuing.
      var args = GetTargetEventArgs(e);
      if (args == null)
      {
        ourLogger.Trace("Decided to continue execution.");
        return false;
      }

      // Need check whether CorDebugThread has ICorDebugThread2 to determine
      // if we can intercept current exception with our own frame.
      // Then we can safely evaluate properties
      var corDebugThread2 = corDebugThread.QI<ICorDebugThread2>();
      var exceptionFrame = TryGetActiveFrame(e) as ICorIlFrame;
      if (corDebugThread2 == null || exceptionFrame == null)
      {
        // Without ICorDebugThread2 or an IL frame, interception is impossible, so the process
        // stops immediately where the runtime reported the exception.
        OnExceptionBreak(args, e);
        return true;
      }
      // If we were at the same exception location before
      // continue execution not to stop at the same location
      if (hasStoppedAtThisException)
      {
        ourLogger.Trace("Skip exception, because we've already stopped at this exception");
        return false;
      }

      bool exceptionOccursInUserCode = ExceptionOccursInUserCode(e);
      if (!exceptionOccursInUserCode)
      {
        // Exceptions in external code are not intercepted and rewound; the process stops right
        // away.
        OnExceptionBreak(args, e);
        return true;
      }

      var corDebugILFrame = exceptionFrame.GetCorDebugFrame() ?? throw new ArgumentException("ICorDebugFrame should not be null");
      // InterceptCurrentException makes the runtime unwind to this frame instead of running the
      // catch handler. The stop itself happens later, in the ExceptionUnwind2 handler.
      if (!corDebugThread2.InterceptCurrentException(corDebugILFrame).SUCCEEDED())
      {
        ourLogger.Trace("Could not intercept current exception");
        OnExceptionBreak(args, e);
        return true;
      }

      var ipAndMappingResult = exceptionFrame.GetIPAndMappingResult();
      var throwIp = ipAndMappingResult.IP;
      
      ourLogger.WhenTrace()?.Log($"Exception frame throw ip: {throwIp}, mapping result: {ipAndMappingResult.MappingResult}");
      if (ipAndMappingResult.MappingResult != CorDebugMappingResult.MappingResult_Exact)
      {
        // If we stopped in the middle of the sequence point or in the other unexact location,
        // try to find actual throw instruction and stop at it
        throwIp = TryGetRealThrowIp(exceptionFrame, throwIp);
      }
      
      // Replaces, without disposing, any earlier entry for this thread; earlier entries are
      // normally already removed by the invalidation above.
      myActiveExceptionsByThread[corDebugThread] = GetPinnedExceptionInfo(corDebugThread, e.EventType, throwIp);

      uint initialThreadId = corDebugThread.GetThreadId();
      // The handler is tied to the session lifetime and keeps firing for unwind events on other
      // threads until one on the original thread stops the process.
      myOnExceptionUnwind2.AdviseUntil(myLifetime,
        unwind2EventArgs => ShouldBreakOnExceptionUnwind(unwind2EventArgs, initialThreadId, args));

      // Returning false lets OnException2 resume the process, which is what lets the intercepted
      // unwind run and raise ExceptionUnwind2.
      return false;
    }

    /// <summary>
    /// Returns true only when it stopped the process, which ends the AdviseUntil subscription. A
    /// missing thread or another thread id returns false, so the handler keeps waiting.
    /// </summary>
    private bool ShouldBreakOnExceptionUnwind(CorExceptionUnwind2EventArgs unwind2EventArgs, uint initialThreadId, TargetEventArgs args)
    {
      var debugThread = unwind2EventArgs.Thread;
      if (debugThread == null)
      {
        ourLogger.Error("CorExceptionUnwind2EventArgs should contain information about thread");
        return false;
      }

      if (initialThreadId != debugThread.GetThreadId())
        return false;

      ExceptionRaised = true;
      if (myActiveExceptionsByThread.TryGetValue(debugThread, out var exceptionInfo))
      {
        // Moves the IP of the frame the runtime unwound to back to the stored throw offset, so the
        // user sees the throwing line with its locals. Failures are logged and the stop still
        // happens.
        ourLogger.Catch(() =>
        {
          HResultsEx.AssertSucceeded(
            GetCurrentIlFrame().SetIP(exceptionInfo.ThrowIp),
            "Can't set ip");
          var ipAndMappingResult = GetCurrentIlFrame().GetIPAndMappingResult();
          // SetIP can land elsewhere than asked. In that case the start of the last sequence point
          // at or before the throw offset is tried, which is still on the throwing statement.
          if (ipAndMappingResult.IP != exceptionInfo.ThrowIp)
          {
            ourLogger.Warn($"Current frame IP ({ipAndMappingResult.IP}) differs from required ({exceptionInfo.ThrowIp}). Trying to set ip to sequence point start offset");
            var f = GetCurrentIlFrame().GetFunction();
            var module = f.GetModule();
            var moduleSymbols = mySession.GetModuleSymbols(module);
            var symbolMethod = moduleSymbols?.GetSymbolMethod(f, SymbolsSourceType.PdbReader);
            var sequencePoint = symbolMethod?.SequencePoints.LastOrDefault(sp => sp.Offset <= exceptionInfo.ThrowIp);
            if (sequencePoint != null)
              HResultsEx.AssertSucceeded(GetCurrentIlFrame().SetIP((uint) sequencePoint.Offset), "Can't set ip");
            else
              ourLogger.Warn($"Can't find sequence point that has less offset than exception throw ip ({exceptionInfo.ThrowIp})");
          }
        });
      }

      
      // Stops even when no stored exception was found, because the interception already decided to
      // break.
      OnExceptionBreak(args, unwind2EventArgs);
      return true;

      // Re-read for each call rather than cached, since SetIP can change the active frame object.
      ICorDebugILFrame GetCurrentIlFrame()
      {
        return debugThread.GetActiveFrame().QI<ICorDebugILFrame>().AssertNotNull("Active frame must not be null");
      }
    }

    /// <summary>
    /// Refines an inexact IP to the real throw instruction within the same sequence point. For
    /// example, with sequence points at 0x10 and 0x20 and an IP of 0x14, a throw at 0x1A gives
    /// 0x1A. A throw at 0x22 lies past the next sequence point, so 0x14 is kept. Any failure, or
    /// the lack of a PDB sequence point, also returns the initial IP.
    /// </summary>
    private uint TryGetRealThrowIp(ICorIlFrame exceptionFrame, uint initialThrowIp)
    {
      try
      {
        // Get all instructions from method body
        // Find instruction that has the closest offset to Exception Throw IP
        // If the instruction is throw, then set correct offset, if not - continue with initial throw ip
        if (!CorDebugFunctionUtil.TryReadIlMethodBody(exceptionFrame.GetFunction(), mySession, out IMethodBody methodBody, false))
          return initialThrowIp;
        
        var f = exceptionFrame.GetFunction();
        var module = f.GetModule();
        IModuleSymbols moduleSymbols = mySession.GetModuleSymbols(module);
        IManagedSymbolMethod symbolMethod = moduleSymbols?.GetSymbolMethod(f, SymbolsSourceType.PdbReader);
        var containingSequencePoint = symbolMethod?.SequencePoints.LastOrDefault(sp => sp.Offset <= initialThrowIp);
        if (containingSequencePoint == null)
          return initialThrowIp;
        
        // Null when the IP lies in the method's last sequence point; then the scan may run to the
        // end of the body.
        var nextSequencePoint = symbolMethod.SequencePoints.FirstOrDefault(sp => sp.Offset > initialThrowIp);

        // Instructions before the initial IP are skipped, so only a throw at or after the reported
        // position can be chosen.
        Instruction throwInst = methodBody.Instructions.SkipWhile(x => x.Offset < initialThrowIp)
          .FirstOrDefault(x =>
          {
            var thereIsThrow = x.Code == Opcodes.Throw;
            var notInNextSequencePoint = nextSequencePoint == null || x.Offset < nextSequencePoint.Offset;
            var inContainingSequencePoint = x.Offset >= containingSequencePoint.Offset;
            return inContainingSequencePoint && notInNextSequencePoint && thereIsThrow;
          });
        
        if (throwInst != null)
        {
          ourLogger.Trace($"Found throw instruction in method body, ip = {throwInst.Offset}");
          if (throwInst.Offset != initialThrowIp)
          {
            ourLogger.Warn($"Throw instruction has a different offset, initial throw ip: {initialThrowIp}, real throw ip: {throwInst.Offset}");
            return (uint) throwInst.Offset;
          }
        }
        else
        {
          ourLogger.Warn($"Wasn't able to find throw instruction in current function body");
          ourLogger.WhenTrace()?.Log($"Full list of instructions: [{string.Join(Environment.NewLine, methodBody.Instructions.Select(inst => inst.ToString()))}]");
        }
      }
      catch (Exception exception)
      {
        ourLogger.Error(exception);
      }

      return initialThrowIp;
    }

    /// <summary>
    /// Captures the exception right after interception, while it is still the thread's current
    /// exception. The null case throws, and OnException2 catches that and resumes.
    /// </summary>
    private static PinnedExceptionInfo GetPinnedExceptionInfo(ICorDebugThread corDebugThread,
      CorDebugExceptionCallbackType callbackType,
      uint throwIp)
    {
      var currentException = corDebugThread.GetCurrentException();
      if (currentException == null)
        throw new ArgumentException("GetCurrentException should not return null at this point");

      bool isUnhandled = callbackType == CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED;
      return new PinnedExceptionInfo(currentException, isUnhandled, throwIp);
    }

    /// <summary>
    /// Marks the callback as not continuing before raising the stop, and maps the raw thread to the
    /// session's thread wrapper.
    /// </summary>
    private void OnExceptionBreak(TargetEventArgs args, CorThreadEventArgs e)
    {
      e.Continue = false;
      OnExceptionBreak(args, mySession.ThreadsManager.GetThread(CorThread.Create(e!.Thread)));
    }

    private void OnExceptionBreak(TargetEventArgs args, IThread<ICorThread> thread)
    {
      // A stop reached while breakpoints are honoured during evaluation is first announced as a
      // break on evaluation, unless the evaluation was itself started on a break.
      if (mySession.NeedStopOnBreakpoint && !mySession.IsEvalOnBreak)
      {
        mySession.OnBreakOnEvaluation.Fire();
      }

      // When program stops, we need reset handles and set active thread
      mySession.ResetTimeStampHandlesAndThreads();
      mySession.Stepper.DeactivateAll();
      mySession.ThreadsManager.SetActiveThread(thread);

      // Creating event args for exception callback
      args.Process = mySession.GetProcessInfo();
      args.Thread = thread;

      mySession.OnTargetEvent(args);
    }

    /// <summary>
    /// Maps a callback type to the event to raise. First-chance callbacks never stop here, and only
    /// the catch-handler-found and unhandled callbacks are checked against catchpoints.
    /// </summary>
    private TargetEventArgs GetTargetEventArgs(CorException2EventArgs e)
    {
      switch (e.EventType)
      {
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_FIRST_CHANCE:
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_USER_FIRST_CHANCE:
          return null;
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND:
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED:
          var args = GetArgsForException(e);
          if (args == null)
          {
            // A handled exception that will not stop is still recorded with its handler frame, so
            // exception call stacks can show it later.
            OnExceptionBeingSkipped(e.Thread, CorDebugFrameUtils.ToCorFrame(e.Frame, mySession.DebugKind));
          }

          return args;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Records that the exception on this thread was handled at the given frame without a stop.
    /// </summary>
    private void OnExceptionBeingSkipped(ICorDebugThread exceptionThread, ICorFrame handlerFrame)
    {
      ExceptionFramesProvider.AddHandledExceptionTraceInfo(handlerFrame, exceptionThread);
    }

    /// <summary>
    /// Anything not classified as external, including unknown frames, counts as user code here, so
    /// variables can be inspected there. A failed frame lookup passes null to the provider.
    /// </summary>
    private bool ExceptionOccursInUserCode(CorEventArgs e)
    {
      var stackFrame = TryGetActiveFrame(e);
      // We should treat exception as exception in users code if it doesn't occur
      // in hidden code to be able inspect variables
      var exceptionOccursInUserCode = ExternalCodeInfoProvider.GetFrameInfo(stackFrame) != ExternalCodeInfo.ExternalCode;
      ourLogger.Trace($"Exception occurs in user code = {exceptionOccursInUserCode}");
      return exceptionOccursInUserCode;
    }

    /// <summary>
    /// Returns null instead of throwing when the thread has no active frame or reading it fails, so
    /// callers can fall back to an immediate stop.
    /// </summary>
    [CanBeNull]
    private ICorFrame TryGetActiveFrame(CorEventArgs e)
    {
      try
      {
        var activeFrame = e.Thread?.GetActiveFrame();
        return activeFrame == null ? null : CorDebugFrameUtils.ToCorFrame(activeFrame, mySession.DebugKind);
      }
      catch (Exception ex)
      {
        ourLogger.Error(ex, "Failed to get active frame");

        return null;
      }
    }

    [CanBeNull]
    private TargetEventArgs GetArgsForException(CorException2EventArgs e)
    {
      var corDebugThread = e.Thread;
      if (corDebugThread == null)
      {
        ourLogger.Error("CorException2EventArgs should contain information about thread");
        return null;
      }

      var corThread = CorThread.Create(corDebugThread);
      var thread = mySession.ThreadsManager.GetThread(corThread);

      Catchpoint catchpoint = GetCatchpoint(corThread);
      if (catchpoint == null)
      {
        ourLogger.Trace($"Catchpoint is null, continue.");
        return null;
      }
      
      bool exceptionOccursInUserCode = ExceptionOccursInUserCode(e);
      // A non-empty message names the catchpoint condition that failed and means no stop.
      string message = BreakEventsUtil.ValidateCatchpointSourceAndHandlerConditions(catchpoint, exceptionOccursInUserCode);
      if (!string.IsNullOrEmpty(message))
      {
        ourLogger.Trace(message);
        return null;
      }

      // Everything other than the unhandled callback reaching here is catch-handler-found, which
      // counts as handled.
      if (e.EventType != CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED)
      {
        return GetArgsForHandledException(catchpoint, thread, corThread,
          e.Frame, exceptionOccursInUserCode);
      }

      return GetArgsForUnhandledException(exceptionOccursInUserCode, catchpoint, thread);
    }

    [CanBeNull]
    private TargetEventArgs GetArgsForHandledException(Catchpoint catchpoint,
      IThread<ICorThread> thread,
      CorThread corThread,
      ICorDebugFrame corDebugFrame,
      bool exceptionOccursInUserCode)
    {
      ourLogger.Trace($"Catchpoint for handled exception = {catchpoint}, is in user code = {exceptionOccursInUserCode}");
      
      // The top frame of the session's call stack is needed to evaluate the catchpoint's
      // conditions.
      var topFrame = thread.CallStack.TopFrame;
      if (topFrame == null)
      {
        ourLogger.Warn($"Unable to get top frame while processing user-unhandled exception with catchpoint, continue");
        return null;
      }

      // The handler frame (e.Frame) decides whether the exception is treated as user-unhandled.
      // Unlike ExceptionOccursInUserCode, only frames classified exactly as user code count here.
      var isFrameInUserCode = IsUserCodeHandlerFrame(CorDebugFrameUtils.ToCorFrame(corDebugFrame, mySession.DebugKind));
      var exceptionName = GetCurrentException(corThread);
      if (BreakEventsUtil.ShouldContinueOnHandledCatchpoint(catchpoint, isFrameInUserCode, ourLogger, mySession, topFrame, exceptionName))
      {
        ourLogger.Trace("Catchpoint is disabled or doesn't have break condition fulfilled, continue.");
        return null;
      }
      
      // In case there are output assemblies but there is an exception in external code then we should stop at it
      // only if there are user code frames in callstack and we shouldn't process exceptions outside my code.
      if (OutputAssembliesUtil.HasOutputProjectAssemblies(OutputAssembliesProvider) && 
          !isFrameInUserCode &&
          !mySession.Options.ProcessExceptionsOutsideMyCode.Value &&
          !FrameUtil.HasUserCodeFramesBefore(corThread.CorDebugThread, corDebugFrame, mySession, ExternalCodeInfoProvider))
      {
        ourLogger.WhenTrace()?.Log("Exception is not in user code, call stack does not contain user code.");
        return null;
      }

      return new ExceptionTargetEventArgs(
        TargetEventType.ExceptionThrown,
        isFrameInUserCode,
        exceptionOccursInUserCode,
        catchpoint.ExceptionName,
        false)
      {
        Thread = thread,
        Process = mySession.GetProcessInfo()
      };
    }

    private TargetEventArgs GetArgsForUnhandledException(bool exceptionOccursInUserCode,
      Catchpoint catchpoint,
      IThread<ICorThread> thread)
    {
      // A true result from VerifyBreakActionOnHit means no stop for the unhandled case.
      if (catchpoint.VerifyBreakActionOnHit())
      {
        ourLogger.Trace($"Catchpoint for unhandled exception is disabled, continue.");
        return null;
      }

      if (!catchpoint.BreakIfUnhandled)
      {
        ourLogger.Trace($"Catchpoint for unhandled exception doesn't have break condition fulfilled: BreakIfUnhandled is false, continue.");
        return null;
      }
      
      ourLogger.Trace($"Catchpoint for unhandled exception = {catchpoint}, in user code = {exceptionOccursInUserCode}");

      // The handler-in-user-code flag is false because an unhandled exception has no handler.
      return new ExceptionTargetEventArgs(
        TargetEventType.UnhandledException,
        false,
        exceptionOccursInUserCode,
        catchpoint.ExceptionName,
        false)
      {
        Thread = thread,
        Process = mySession.GetProcessInfo()
      };
    }

    private bool IsUserCodeHandlerFrame([NotNull] ICorFrame frame)
    {
      return ExternalCodeInfoProvider.GetFrameInfo(frame) == ExternalCodeInfo.UserCode;
    }

    /// <summary>
    /// Prefers the pinned exception from an interception, because after unwinding the thread's
    /// current exception may be gone; otherwise it asks the thread.
    /// </summary>
    [CanBeNull]
    public ICorDebugValue GetExceptionForThread([NotNull] ICorDebugThread thread)
    {
      return myActiveExceptionsByThread.GetValueSafe(thread)?.Exception
             ?? thread.GetCurrentException();
    }

    private void OnFrameIPChanged(FrameIPChangeArg obj)
    {
      ourLogger.Trace("Invalidate exception for thread, because frame ip changed");
      InvalidateActiveExceptionForThread(obj.Thread);
    }

    private void InvalidateActiveExceptionForThread(ICorDebugThread thread)
    {
      myActiveExceptionsByThread.GetValueSafe(thread)?.Dispose();
      myActiveExceptionsByThread.Remove(thread);
    }

    /// <summary>
    /// Picks the enabled catchpoint closest to the exception's actual type. For
    /// ArgumentNullException, the type list starts ArgumentNullException, ArgumentException,
    /// SystemException, Exception. A catchpoint on ArgumentException with subclasses (index 1)
    /// beats one on Exception (index 3). Returns null when no catchpoints exist or the exception
    /// type list is empty.
    /// </summary>
    [CanBeNull]
    private Catchpoint GetCatchpoint(ICorThread thread)
    {
      Catchpoint[] catchpoints = BreakpointsManager.GetCatchpoints().ToArray();

      if (catchpoints.IsEmpty())
        return null;

      IList<string> exceptions = GetCurrentExceptionWithBaseTypes(thread);
      if (exceptions.Count == 0)
        return null;

      return catchpoints
        .Where(cp => cp.Enabled && ((cp.IncludeSubclasses && exceptions.Contains(TypeNamingUtil.NormalizeTypeName(cp.ExceptionName)))
                                    || exceptions[0] == cp.ExceptionName))
        .OrderBy(cp =>
          {
            // Uses the raw catchpoint name, so a catchpoint that matched only after normalization
            // gets int.MaxValue and sorts last. OrderBy is stable, so ties keep the manager's
            // order.
            var index = exceptions.IndexOf(cp.ExceptionName);
            return index < 0 ? int.MaxValue : index;
          })
        .FirstOrDefault();
    }

    /// <summary>
    /// Walks GetBase from the exact runtime type until it returns null, collecting normalized full
    /// names with the most derived type first.
    /// </summary>
    [NotNull] [ItemNotNull]
    private IList<string> GetCurrentExceptionWithBaseTypes([NotNull] ICorThread thread)
    {
      HResultsEx.AssertSucceeded(thread.CorDebugThread.GetCurrentException(out var v),
        "e.Thread.GetCurrentException(out v)");

      var exceptionTypes = new List<string>();
      var type = v.GetExactType();
      while (type != null)
      {
        exceptionTypes.Add(TypeNamingUtil.NormalizeTypeName(type.GetMetadataType(mySession).FullName));
        HResultsEx.AssertSucceeded(type.GetBase(out ICorDebugType baseType), "Could not get the Base Type of a Type.");
        type = baseType;
      }

      return exceptionTypes;
    }

    /// <summary>
    /// Returns only the normalized full name of the exact runtime type, without its base types, for
    /// the handled-catchpoint condition checks.
    /// </summary>
    private string GetCurrentException(ICorThread thread)
    {
      HResultsEx.AssertSucceeded(thread.CorDebugThread.GetCurrentException(out var v),
        "e.Thread.GetCurrentException(out v)");
      return TypeNamingUtil.NormalizeTypeName(v.GetExactType().GetMetadataType(mySession).FullName);
    }
  }
}
