/*
 * Runs every registered frame filter against the frame where a step stopped, in enumeration order,
 * and the first filter that rejects the frame decides the result. A stop caused by a call resumes
 * execution, and any other stop steps again. When no filter rejects the frame, the result is
 * Ignore.
 */
using System.Collections.Generic;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;
using JetBrains.Util;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class FrameFilterManager : IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly IEnumerable<IFrameFilter> myFrameFilters;
    private readonly ILogger myLogger;
    public FrameFilterManager(IEnumerable<IFrameFilter> frameFilters, ILogger logger)
    {
      myFrameFilters = frameFilters;
      myLogger = logger;
    }

    public int Priority => 200;

    public StepHandleResult TryStepComplete(CorAfterStepState state, ThreadSteppingState steppingState)
    {
      foreach (var frameFilter in myFrameFilters)
      {
        myLogger.Trace($"Try frame filter {frameFilter.GetType()}");
        if (frameFilter.SkipFrame(state.Frame))
        {
          myLogger.Trace($"Skipped frame due to {frameFilter.GetType()}");
          // STEP_CALL means the step stopped on entry to a call, so execution resumes. For any
          // other reason, such as a return into a filtered frame, the step is repeated.
          return state.StepReason == JetBrains.Debugger.CorApi.ComInterop.CorDebugStepReason.STEP_CALL ? StepHandleResult.ResumeExecution : StepHandleResult.StepAgain;
        }
      }
      return StepHandleResult.Ignore;
    }
  }
}
