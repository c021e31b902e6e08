/*
 * A step handler that asks the after-step state whether execution should resume after the step. It
 * answers ContinueExecution when ContinueOnStepIn is true and ContinueBreaking otherwise.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  [DebuggerSessionComponent]
  public class ContinueOnStepInStepHandler<TThread, TAfterStepState, TStepContext> : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ValidityChecksStepHandler<TThread, TAfterStepState, TStepContext>>();
    public int Priority => 2000;

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState threadSteppingState)
    {
      // The state object makes this decision, so each backend's AfterStepState subclass defines
      // the rule.
      if (!state.ContinueOnStepIn())
        return StepHandleResult.ContinueBreaking;

      ourLogger.Trace("Should continue on step into");
      return StepHandleResult.ContinueExecution;
    }
  }
}
