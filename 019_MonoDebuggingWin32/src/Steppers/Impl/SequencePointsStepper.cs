/*
 * Carries out step-into and step-over by giving the stepper a range of the current sequence point,
 * and then judges each step-complete event. TryStep sets up the range and resumes the threads.
 * TryStepComplete looks at the landing frame's sequence point, whether its source file exists, the
 * kind of method and the step reason. It maps these to a StepHandleResult that either stops there
 * or keeps execution going with a further step into or out. Step-out is left to other steppers,
 * because TryStepOut returns false.
 */
using System;
using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class SequencePointsStepper : IAdditionalStepper<ICorThread, CorStepContext>,
    IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;
    private static readonly ILogger myLogger = Logger.GetLogger<SequencePointsStepper>();

    /// <summary>
    /// Fixed priority 50 among the registered steppers and step handlers; SingleThreadStepper uses
    /// 5000.
    /// </summary>
    public int Priority => 50;

    public SequencePointsStepper(CorDebuggerSession session, CorStepper corStepper)
    {
      mySession = session;
    }


    public bool TryStepInto(CorStepContext stepContext)
    {
      return TryStep(stepContext, true);
    }

    public bool TryStepOver(CorStepContext stepContext)
    {
      return TryStep(stepContext, false);
    }

    /// <summary>
    /// Returns true in every case, so this stepper always claims step-into and step-over, even when
    /// no sequence point is known.
    /// </summary>
    public bool TryStep(CorStepContext stepContext, bool isInto)
    {
      myLogger.Trace($"Trying to step ({nameof(isInto)} = {isInto})");

      // GetValueOrDefault gives a zeroed point when none is known. That zeroed point is used only
      // by the trace line below, never as a step range.
      var currentSequencePoint = stepContext.CurrentSequencePoint.GetValueOrDefault();
      myLogger.Trace($"Current sequence point: {currentSequencePoint.startOffset}, {currentSequencePoint.endOffset}");
      myLogger.Trace($"Current method: {stepContext.Method}");

      if (stepContext.CurrentSequencePoint.HasValue)
      {
        // The range covers the current sequence point, so the step ends once execution leaves it.
        // isInto decides whether calls made inside the range are entered.
        stepContext.Stepper.StepRange(isInto, new[] { currentSequencePoint });
      }
      else
      {
        myLogger.Trace("Unable to evaluate step range.");
        // Without a sequence point, the step is still issued, with an empty list of ranges.
        stepContext.Stepper.StepRange(isInto, new COR_DEBUG_STEP_RANGE[] { });
      }

      // Resumes the debuggee after the step is set up; without this the step would not run until
      // something else continued execution.
      mySession.ThreadsManager.ContinueWithTimeStamp();
      return true;
    }

    public StepHandleResult TryStepComplete(CorAfterStepState state, ThreadSteppingState steppingState)
    {
      myLogger.Trace("Trying to handle step complete event");
      myLogger.Trace($"Current state: Method = {state.Method}");
      var stepReason = state.StepReason;
      // A STEP_CALL reason means the step landed in a called method, so the step is treated as a
      // step-into.
      var isStepInto = stepReason == CorDebugStepReason.STEP_CALL;
      // A step-complete event without a frame cannot be judged, so it throws instead of guessing.
      var frame = state.Frame ?? throw new InvalidOperationException("corDebugFrame is null");
      var module = frame.GetFunction().GetModule();
      // moduleInfo may be null, and then no symbols are passed to the sequence point lookup below.
      var moduleInfo = mySession.AppDomainsManager.TryGetModuleInfo(module);

      // For example, with external source debugging on and reason STEP_RETURN or STEP_CALL, the
      // lookup uses LocalWithPdbAlternative; STEP_NORMAL, or the option off, uses LocalSource.
      var symbolsSourceType = GetSymbolsTypeForStep(mySession.Options.EnableExternalSourceDebug, stepReason);
      var validLocation = false;
      var currentSequencePoint = FrameUtil.GetSequencePoint(frame, moduleInfo?.Symbols, symbolsSourceType, true, validLocation);

      if (currentSequencePoint == null)
      {
        myLogger.Trace($"Can't get sequence point for current frame");
        var methodInfo = frame.GetFunction().GetMethodInfo(mySession);
        // When a method without a sequence point implements other methods, execution keeps going
        // with a further step into instead of stopping.
        if (methodInfo?.Method?.ImplementedMethods.Count > 0)
        {
          myLogger.Trace($"There're several implemented methods:{Environment.NewLine}" +
                         $"{string.Join(Environment.NewLine, methodInfo.Method.ImplementedMethods)}");
          myLogger.Trace($"Doing auto step into");
          return isStepInto
            ? StepHandleResult.ContinueExecutionAndTryStepIntoIfFinished
            : StepHandleResult.ContinueExecutionAndTryStepInto;
        }

        //Probably it's proxy method call frame, step out will continue
        if (IsProxyMethodCall(methodInfo?.Method))
        {
          if (isStepInto)
          {
            return StepHandleResult.ContinueExecutionAndTryStepIntoIfFinished;
          }

          // On a step-over or step-out, returning into such an Invoke frame stops there, while any
          // other reason steps out of it.
          return stepReason == CorDebugStepReason.STEP_RETURN
            ? StepHandleResult.StopExecution
            : StepHandleResult.ContinueExecutionAndTryStepOut;
        }

        myLogger.Trace("Failed to find appropriate sequence point, step out");
        // With no sequence point and no special case, a step-into steps out again and any other
        // step stops.
        return isStepInto ? StepHandleResult.ContinueExecutionAndTryStepOutIfFinished : StepHandleResult.StopExecution;
      }

      // Property and operator methods are skipped on step-into when the option is on or the method
      // is compiler generated. A step-over falls through to the checks below.
      if ((mySession.Options.StepOverPropertiesAndOperators || state.MethodInfo.IsCompilerGenerated())
          && state.MethodInfo.IsPropertyOrOperatorMethod())
      {
        if (isStepInto)
        {
          myLogger.Trace("StepOverPropertiesAndOperators, or is compiler generated method or property, step out");
          return StepHandleResult.ContinueExecutionAndTryStepOutIfFinished;
        }
      }

      if (!currentSequencePoint.Document.Url.Exists())
      {
        // A document whose Origin is not NONE but whose file is missing counts as having no
        // source, so a step-into leaves and other steps stop.
        if (currentSequencePoint.Document.Origin != DebugDataOrigin.NONE)
        {
          return isStepInto
            ? StepHandleResult.ContinueExecutionAndTryStepOutIfFinished
            : StepHandleResult.StopExecution;
        }

        if (!mySession.Options.EnableExternalSourceDebug)
        {
          myLogger.Trace($"Current location doesn't exist: {currentSequencePoint.Document.Url}, " +
                         $"ignoring missing source file locations and external source debug is disabled");
          return isStepInto
            ? StepHandleResult.ContinueExecutionAndTryStepOutIfFinished
            : StepHandleResult.StopExecution;
        }

        if (moduleInfo != null && !moduleInfo.Symbols.DecompiledSourcesEnabled())
        {
          //Use decompiled code provider, only if decompiled source generation is disabled
          var predicate = FrameUtil.GetSequencePoint(frame, moduleInfo.Symbols, SymbolsSourceType.ExternalSources,
            true, validLocation);
          // When the ExternalSources lookup also finds no document on disk, the frame is left the
          // same way as with a missing local file.
          if (predicate == null || !predicate.Document.Url.Exists())
          {
            return isStepInto
              ? StepHandleResult.ContinueExecutionAndTryStepOutIfFinished
              : StepHandleResult.StopExecution;
          }
        }
      }

      if (!currentSequencePoint.IsHidden)
      {
        // A visible sequence point with usable source is where stepping ends.
        return StepHandleResult.ContinueBreaking;
      }

      myLogger.Trace("Stepping over hidden sequence points");
      // At a hidden point, a normal or return step keeps going by stepping out, and a call step
      // keeps going by stepping into.
      if (stepReason == CorDebugStepReason.STEP_NORMAL || stepReason == CorDebugStepReason.STEP_RETURN)
      {
        return StepHandleResult.ContinueExecutionAndTryStepOut;
      }

      if (stepReason == CorDebugStepReason.STEP_CALL)
      {
        return StepHandleResult.ContinueExecutionAndTryStepInto;
      }


      // Any other step reason is logged and stepping stops at the hidden point.
      myLogger.Warn($"Unexpected type of {nameof(CorDebugStepReason)}: {stepReason}");
      return StepHandleResult.ContinueBreaking;
    }

    private bool IsProxyMethodCall(IMetadataMethod methodInfoMethod)
    {
      if (methodInfoMethod == null)
      {
        return false;
      }

      // Only the method name is checked, so any method named Invoke counts as a proxy call.
      return methodInfoMethod.Name == "Invoke";
    }

    public bool TryStepOut(CorStepContext context)
    {
      return false;
    }

    private SymbolsSourceType GetSymbolsTypeForStep(
      bool isExternalSourceDebugEnabled,
      CorDebugStepReason stepReason)
    {
      // Only return and call steps use LocalWithPdbAlternative, and only when external source
      // debugging is enabled.
      return isExternalSourceDebugEnabled &&
             (stepReason == CorDebugStepReason.STEP_RETURN || stepReason == CorDebugStepReason.STEP_CALL)
        ? SymbolsSourceType.LocalWithPdbAlternative
        : SymbolsSourceType.LocalSource;
    }
  }
}
