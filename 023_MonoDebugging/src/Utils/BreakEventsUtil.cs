/*
 * Decides, for a thread stopped at a breakpoint or at a handled-exception catchpoint, whether the
 * debugger should resume the process (true) or suspend it (false), and builds catchpoint
 * validation messages. ShouldContinueOnBreakpoint runs a fixed chain of filters: followed thread,
 * thread id, hit count, condition, then hit actions. It returns true at the first filter that says
 * to resume. Conditions, trace expressions and stack traces are evaluated in the stopped frame
 * through the session's evaluators, with full invokes allowed and compiled results cached. Trace
 * text goes to the break event info's last trace value or to the session's debug output.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Exception = System.Exception;

namespace Mono.Debugging.Utils;

public static class BreakEventsUtil
{
  public static void Enable([NotNull] this BreakEvent breakEvent) => breakEvent.Enabled = true;

  public static void Disable([NotNull] this BreakEvent breakEvent) => breakEvent.Enabled = false;

  public static void Enable<T>([NotNull] this IBindingBreakEvent<T> bindingBreakEvent) => bindingBreakEvent.Enabled = true;

  public static void Disable<T>([NotNull] this IBindingBreakEvent<T> bindingBreakEvent) => bindingBreakEvent.Enabled = false;

  /// <returns>True if the process should be resumed, false if it should suspend.</returns>
  public static bool ShouldContinueOnBreakpoint<TModule>([NotNull] this Breakpoint breakpoint, [NotNull] IThread thread, [NotNull] BreakEventInfo<TModule> breakEventInfo, [NotNull] IDebuggerSessionInternal session, [CanBeNull] IThread threadToFollow, [NotNull] ILogger logger)
  {
    var activeFrame = thread.CallStack.TopFrame;
    // There are no user calls. So, we break on kernel breakpoint at first created thread always
    if (activeFrame == null)
      return true;

    // When stepping follows one thread, hits on any other thread are ignored; a null
    // threadToFollow turns this filter off.
    if (threadToFollow is not null && threadToFollow.Id != thread.Id)
    {
      logger.Trace($"Breakpoint {breakpoint}, ignore breakpoints on other threads enabled, thread id to follow: {threadToFollow}, current thread id is {thread.Id}. Continue.");
      return true;
    }

    // A ThreadIdToStop of zero or less means the breakpoint may stop on any thread.
    if (breakpoint.ThreadIdToStop > 0 && thread.Id != breakpoint.ThreadIdToStop)
    {
      logger.Trace($"Breakpoint {breakpoint} thread id to stop: {breakpoint.ThreadIdToStop}, current thread id is {thread.Id}. Continue.");
      return true;
    }

    // The hit count is incremented here, before the condition is evaluated. So every hit that
    // passes the thread filters is counted, even one whose condition later turns out false.
    if (ShouldContinueByHitCount(breakEventInfo))
    {
      logger.Trace($"Breakpoint {breakpoint} hit count is not reached. Continue.");
      return true;
    }

    // Conditions may invoke methods in the debuggee and reuse a cached compilation. The name
    // aliases from the breakpoint's additional data are passed to the evaluator.
    var options = session.EvaluationOptions.AllowFullInvokes(true).AllowCachingCompilationResult().WithOverridden(x => x.NameAliases = breakpoint.GetBreakpointWithExpressionAdditionalData());
    if (breakpoint.ShouldContinueByCondition(breakEventInfo, session, activeFrame, options))
    {
      logger.Trace($"Breakpoint {breakpoint} condition expression '{breakpoint.ConditionExpression}' is false. Continue.");
      return true;
    }

    // Reached only when the hit count is met and the condition holds or is absent; trace output,
    // custom actions and the break action then decide.
    return breakpoint.ShouldContinueByHitAction(breakEventInfo, session, activeFrame);
  }

  /// <summary>
  /// Returns true to resume. Filters run in order: disabled catchpoint, no handler flag set, then
  /// the flag matching where the handler sits. For example, isUserCodeHandlerFrame true with
  /// BreakIfHandledByUserCode false resumes at the third check. Only a hit that passes all filters
  /// prints traces and consults the break action.
  /// </summary>
  public static bool ShouldContinueOnHandledCatchpoint([NotNull] this Catchpoint catchpoint, bool isUserCodeHandlerFrame, ILogger logger, [NotNull] IDebuggerSessionInternal session, [NotNull] IStackFrame activeFrame, [CanBeNull] string currentExceptionTypeName)
  {
    if (!catchpoint.Enabled)
      return true;

    if (catchpoint != null && !catchpoint.BreakIfHandledByUserCode && !catchpoint.BreakIfHandledByOtherCode)
    {
      logger.Trace($"{catchpoint} is only for handled exceptions, continue on catchpoint.");
      return true;
    }

    if (isUserCodeHandlerFrame && !catchpoint.BreakIfHandledByUserCode)
    {
      logger.Trace($"{catchpoint} is only for exceptions handled by user's code, continue on catchpoint.");
      return true;
    }

    if (!isUserCodeHandlerFrame && !catchpoint.BreakIfHandledByOtherCode)
    {
      logger.Trace($"{catchpoint} is only for exceptions handled by non-user's code, continue on catchpoint.");
      return true;
    }

    // Trace text accumulates the exception type line for PrintTrace, then the debuggee's stack
    // trace for PrintFullTrace. It is sent to target debug output only when non-empty.
    var trace = "";
    if ((catchpoint.HitAction & HitAction.PrintTrace) != 0)
      trace += "Exception happened: " + currentExceptionTypeName + Environment.NewLine;

    if ((catchpoint.HitAction & HitAction.PrintFullTrace) != 0)
    {
      var options = session.EvaluationOptions
        .AllowFullInvokes(true)
        .AllowCachingCompilationResult();
      trace += GetStackTraceMessage(session, activeFrame, options);
    }

    if (!trace.IsEmpty())
      session.OnTargetDebug(0, "", trace);

    // Printing traces does not decide the outcome; only VerifyBreakActionOnHit does.
    var shouldContinue = catchpoint.VerifyBreakActionOnHit();
    if (shouldContinue)
      logger.Trace($"{catchpoint} break condition is not fulfilled, continue.");

    return shouldContinue;
  }

  /// <summary>
  /// Builds a one-line summary of the five catchpoint flags, appended to the validation messages
  /// below.
  /// </summary>
  public static string GetCatchpointConditions(this Catchpoint catchpoint)
  {
    return $"BreakIfThrownInUserCode: {catchpoint.BreakIfThrownInUserCode}, " +
           $"BreakIfThrownInExternalCode: {catchpoint.BreakIfThrownInExternalCode}, " +
           $"BreakIfHandledByUserCode: {catchpoint.BreakIfHandledByUserCode}, " +
           $"BreakIfHandledByOtherCode: {catchpoint.BreakIfHandledByOtherCode}, " +
           $"BreakIfUnhandled: {catchpoint.BreakIfUnhandled}";
  }

  public static bool HasAnySourceCondition(this Catchpoint catchpoint) => catchpoint.BreakIfThrownInUserCode || catchpoint.BreakIfThrownInExternalCode;

  public static bool HasAnyHandlerCondition(this Catchpoint catchpoint) => catchpoint.BreakIfHandledByUserCode || catchpoint.BreakIfHandledByOtherCode || catchpoint.BreakIfUnhandled;

  /// <summary>
  /// Returns an empty string when the catchpoint applies, otherwise a message explaining why
  /// execution continues. Checks go from general to specific: no source flag, no handler flag, then
  /// the source flag matching where the exception was thrown. Example: thrown outside user code,
  /// with only BreakIfThrownInUserCode and BreakIfUnhandled set, passes the first two checks and
  /// returns the external-code message.
  /// </summary>
  public static string ValidateCatchpointSourceAndHandlerConditions(this Catchpoint catchpoint, bool exceptionOccursInUserCode)
  {
    if (!catchpoint.HasAnySourceCondition())
      return "Catchpoint is disabled for user's and external code source, continue. Catchpoint condition: " + catchpoint.GetCatchpointConditions();

    if (!catchpoint.HasAnyHandlerCondition())
      return "Catchpoint is disabled if unhadled, and for user's code and external code handlers, continue. Catchpoint condition: " + catchpoint.GetCatchpointConditions();

    if (exceptionOccursInUserCode && !catchpoint.BreakIfThrownInUserCode)
      return "Catchpoint for unhandled exception is occured in User code, but BreakIfThrownInUserCode is false, continue.";
    if (!exceptionOccursInUserCode && !catchpoint.BreakIfThrownInExternalCode)
      return "Catchpoint for unhandled exception is occured in external code, but BreakIfThrownInUserCode is false, continue.";

    return string.Empty;
  }

  /// <summary>
  /// The trace is produced before the custom action and break action are considered, so a hit logs
  /// its trace even when the process then resumes.
  /// </summary>
  private static bool ShouldContinueByHitAction<TModule>([NotNull] this BreakEvent breakpoint, [NotNull] BreakEventInfo<TModule> breakEventInfo, [NotNull] IDebuggerSessionInternal session, [NotNull] IStackFrame activeFrame)
  {
    breakpoint.ProcessTraceMessage(breakEventInfo, session, activeFrame);

    if (breakpoint.ShouldContinueByCustomAction(breakEventInfo, activeFrame, session))
      return true;

    return breakpoint.VerifyBreakActionOnHit();
  }

  /// <summary>
  /// Writes up to two trace values through UpdateLastTraceValue: first the combined header and
  /// stack trace, then the evaluated trace expression.
  /// </summary>
  private static void ProcessTraceMessage<TModule>(this BreakEvent breakpoint, BreakEventInfo<TModule> breakEventInfo, IDebuggerSessionInternal session, IStackFrame activeFrame)
  {
    var traceMessage = string.Empty;
    if ((breakpoint.HitAction & HitAction.PrintTrace) != 0)
    {
      traceMessage = $"Breakpoint reached: {breakpoint}";
    }

    var options = session.EvaluationOptions.AllowFullInvokes(true).AllowCachingCompilationResult();
    if ((breakpoint.HitAction & HitAction.PrintFullTrace) != 0)
    {
      var stackTrace = GetStackTraceMessage(session, activeFrame, options);
      // The newline separator is added only when both parts are non-empty, so a header alone or a
      // stack trace alone gets no stray blank line.
      if (traceMessage.IsNotEmpty() && stackTrace.IsNotEmpty())
      {
        traceMessage += Environment.NewLine;
      }
      traceMessage += stackTrace;
    }

    if (!traceMessage.IsEmpty())
      breakEventInfo.UpdateLastTraceValue(activeFrame, traceMessage);

    if ((breakpoint.HitAction & HitAction.PrintExpression) != 0)
    {
      string message;
      // Every evaluation failure becomes the trace text instead of propagating, so a broken trace
      // expression does not stop hit handling. Exceptions outside the evaluator-specific ones are
      // also logged as errors.
      try
      {
        // Name aliases are added only for the trace expression, not for the stack trace evaluated
        // above.
        options = options.WithOverridden(x => x.NameAliases = breakpoint.GetBreakpointWithExpressionAdditionalData());
        if (session.TryEvaluateAsString(activeFrame, breakpoint.TraceExpression, options, out var traceResult))
          message = traceResult;
        else
          message = "Expression result is not a string";
      }
      catch (TargetInvokeDisabledException)
      {
        message = $"{breakpoint}: {"Implicit evaluation is disabled, you could enable it in Debugger options"}";
      }
      catch (CrossThreadDependencyRejectedException)
      {
        message = $"{breakpoint}: {"The function evaluation requires all threads to run"}";
      }
      catch (AttemptToInvokeDisabledMethodException)
      {
        message = $"{breakpoint}: {"Evaluation disabled. Use context menu to enable"}";
      }
      catch (EvaluatorException ex)
      {
        message = ex.Message;
      }
      catch (Exception ex)
      {
        session.Logger.Error(ex, "Error while evaluating log message");
        message = ex.Message;
      }

      breakEventInfo.UpdateLastTraceValue(activeFrame, message);
    }
  }

  /// <summary>
  /// Evaluates a new StackTrace(true) inside the debuggee in the given frame, so the text is the
  /// debuggee's own stack with file and line info. Returns an empty string on failure, which
  /// callers treat as nothing to print.
  /// </summary>
  public static string GetStackTraceMessage(IDebuggerSessionInternal session, IStackFrame frame, IValueFetchOptions options)
  {
    try
    {
      if (session.TryEvaluateAsStringNoThrow(frame, "new System.Diagnostics.StackTrace(true).ToString()", options, out var stackTrace))
        return stackTrace;
    }
    catch (Exception ex)
    {
      session.Logger.Error(ex);
    }

    return string.Empty;
  }

  /// <summary>
  /// Returns false, meaning no forced resume, when CustomAction is not set; otherwise the session's
  /// custom action handlers decide.
  /// </summary>
  private static bool ShouldContinueByCustomAction<TModule>([NotNull] this BreakEvent breakpoint, [NotNull] BreakEventInfo<TModule> breakEventInfo, [NotNull] IStackFrame activeFrame, [NotNull] IDebuggerSessionInternal session)
  {
    if ((breakpoint.HitAction & HitAction.CustomAction) == 0)
      return false;

    return session.HandleCustomActionHandlers(breakpoint, breakEventInfo, activeFrame);
  }

  /// <returns>True if target breakpoint should continue, false otherwise.</returns>
  private static bool ShouldContinueByCondition<TModule>([NotNull] this BreakEvent breakpoint, [NotNull] BreakEventInfo<TModule> breakEventInfo, [NotNull] IDebuggerSessionInternal session, [NotNull] IStackFrame activeFrame, [NotNull] IValueFetchOptions options)
  {
    // A null condition means the breakpoint is unconditional, so this filter does not force a
    // resume.
    if (breakpoint.ConditionExpression == null)
      return false;

    try
    {
      // A true condition means stop, so the result is inverted. For example, condition x > 5 with
      // x = 3 evaluates to false and returns true (resume).
      if (session.TryEvaluateAsBool(activeFrame, breakpoint.ConditionExpression, options, out var result))
        return !result;

      // A non-boolean result disables the break event and marks it invalid with an explanatory
      // message, then resumes.
      breakEventInfo.BreakEvent.Enabled = false;
      var message = "Conditional expression '" + breakpoint.ConditionExpression.Expression + "' was evaluated to a non-boolean value";
      breakEventInfo.SetStatus(BreakEventStatus.Invalid, message);
      return true;
    }
    catch (Exception ex)
    {
      // Only exceptions other than EvaluatorException and COMException are logged as errors.
      if (ex is not EvaluatorException and not COMException)
        session.Logger.Error(ex);
      // The interactive handler may choose to stop despite the failed condition. Otherwise the
      // message is shown, the event is disabled and marked invalid, and execution resumes.
      if (session.InteractiveBehaviourHandler.StopOnFailedConditionalBreakpoint(ex.Message))
        return false;

      session.OnDebuggerOutput(false, ex.Message);
      breakEventInfo.BreakEvent.Enabled = false;
      breakEventInfo.SetStatus(BreakEventStatus.Invalid, ex.Message);
      return true;
    }
  }

  /// <returns>True if target breakpoint should continue, false otherwise.</returns>
  private static bool ShouldContinueByHitCount<TModule>([NotNull] this BreakEventInfo<TModule> breakEventInfo)
  {
    breakEventInfo.IncrementHitCount();
    return !breakEventInfo.HitCountReached;
  }

  /// <summary>
  /// Evaluator errors are reported to debugger output and turned into false. Other exceptions
  /// propagate, and GetStackTraceMessage logs them.
  /// </summary>
  private static bool TryEvaluateAsStringNoThrow(
    [NotNull] this IDebuggerSessionInternal session,
    [NotNull] IStackFrame frame,
    EvaluationExpression evaluationExpression,
    IValueFetchOptions options,
    out string result)
  {
    result = null;
    try
    {
      return session.TryEvaluateAsString(frame, evaluationExpression, options, out result);
    }
    catch (EvaluatorException exception)
    {
      session.OnDebuggerOutput(false, $"Expression evaluation failed: {exception.Message}");
      return false;
    }
  }

  private static bool TryEvaluateAsString(
    [NotNull] this IDebuggerSessionInternal session,
    [NotNull] IStackFrame frame,
    EvaluationExpression evaluationExpression,
    IValueFetchOptions options,
    out string result
  )
  {
    result = null;
    // The expression is wrapped as (expr).ToString() so any result type yields a string; for
    // example x + 1 becomes (x + 1).ToString(). Imports and assembly infos are carried over so the
    // wrapped text resolves names the same way.
    var value = session.Evaluators.Evaluate(frame, new EvaluationExpression($"({evaluationExpression.Expression}).ToString()", evaluationExpression.ImportsList, evaluationExpression.AssemblyInfos)).AsStringSafe(options);
    // A null from AsStringSafe is reported to debugger output and returns false, leaving result
    // null.
    if (value == null)
    {
      session.OnDebuggerOutput(false, "Expression result is not a string");
      return false;
    }
    result = value.GetString();
    return true;
  }

  private static bool TryEvaluateAsBoolNoThrow(
    [NotNull] this IDebuggerSessionInternal session,
    [NotNull] IStackFrame frame,
    EvaluationExpression evaluationExpression,
    out bool result)
  {
    return session.TryEvaluateAsBoolNoThrow(frame, evaluationExpression, session.EvaluationOptions, out result);
  }

  /// <summary>
  /// Catches every exception, logs those that are not EvaluatorException or COMException, reports
  /// all of them to debugger output, and returns false.
  /// </summary>
  private static bool TryEvaluateAsBoolNoThrow(
    [NotNull] this IDebuggerSessionInternal session,
    [NotNull] IStackFrame frame,
    EvaluationExpression evaluationExpression,
    IValueFetchOptions options,
    out bool result)
  {
    result = false;
    try
    {
      return session.TryEvaluateAsBool(frame, evaluationExpression, options, out result);
    }
    catch (Exception ex)
    {
      if (ex is not EvaluatorException and not COMException)
        session.Logger.Error(ex);
      session.OnDebuggerOutput(false, $"Expression evaluation failed: {ex.Message}");
      return false;
    }
  }

  /// <summary>
  /// Succeeds only when the result is a primitive holding a bool. An int or string result returns
  /// false, which ShouldContinueByCondition treats as an invalid condition.
  /// </summary>
  private static bool TryEvaluateAsBool(
    [NotNull] this IDebuggerSessionInternal session,
    [NotNull] IStackFrame frame,
    EvaluationExpression evaluationExpression,
    IValueFetchOptions options,
    out bool result)
  {
    result = false;
    var rawEvaluationResult = session.Evaluators.Evaluate(frame, evaluationExpression);
    if (rawEvaluationResult.AsPrimitiveSafe(options) is { } value && value.GetPrimitive() is bool boolResult)
    {
      result = boolResult;
      return true;
    }

    return false;
  }

  /// <summary>
  /// Returns the name aliases stored with a line breakpoint that is conditional or tracing. Every
  /// other break event gets a shared empty read-only dictionary.
  /// </summary>
  public static IReadOnlyDictionary<string, string> GetBreakpointWithExpressionAdditionalData(this BreakEvent breakpoint)
  {
    if (breakpoint is not LineBreakpoint lineBreakpoint || !lineBreakpoint.IsConditionalBreakpoint && !lineBreakpoint.IsTraceBreakpoint)
      return EmptyDictionary<string, string>.InstanceReadOnly;

    var data = lineBreakpoint.GetAdditionalData<BreakpointWithExpressionAdditionalData>();
    return data.NameAliases;
  }
}
