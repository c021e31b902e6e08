/*
 * A step handler that consumes the step-inside-debugger-hidden flag. Only when the completed step
 * was a step out does it answer StepInto; otherwise it returns ContinueBreaking.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  [DebuggerSessionComponent]
  public class StepInsideDebuggerHiddenStepHandler<TThread, TAfterStepState, TStepContext> : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ValidityChecksStepHandler<TThread, TAfterStepState, TStepContext>>();

    public int Priority => 3000;

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState threadSteppingState)
    {
      if (!threadSteppingState.StepInsideDebuggerHidden)
        return StepHandleResult.ContinueBreaking;

      // The flag is cleared before the step-out check, so it is consumed even when this step was
      // not a step out and no step into follows.
      threadSteppingState.StepInsideDebuggerHidden = false;

      if (!state.IsStepOut())
        return StepHandleResult.ContinueBreaking;
      ourLogger.Trace("Current stepping state has step inside debugger-hidden frame flag on step out, step into");
      return StepHandleResult.StepInto;
    }
  }
}
