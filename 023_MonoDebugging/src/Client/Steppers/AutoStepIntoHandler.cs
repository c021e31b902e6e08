/*
 * A step handler that turns a pending auto-step-into request on the thread's stepping state into
 * one more step into. When the flag is off it returns ContinueBreaking and leaves the decision to
 * other handlers.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  [DebuggerSessionComponent]
  public class AutoStepIntoHandler<TThread, TAfterStepState, TStepContext> : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<AutoStepIntoHandler<TThread, TAfterStepState, TStepContext>>();

    public int Priority => 4000;

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState threadSteppingState)
    {
      if (!threadSteppingState.AutoStepInto)
        return StepHandleResult.ContinueBreaking;

      // Clearing the flag before answering consumes the request, so only one completed step is
      // turned into a step into.
      threadSteppingState.AutoStepInto = false;
      ourLogger.Trace("Current stepping state has auto-step into flag, stepping into");
      return StepHandleResult.StepInto;
    }
  }
}
