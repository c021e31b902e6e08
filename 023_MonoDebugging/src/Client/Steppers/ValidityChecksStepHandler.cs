/*
 * Step handler that resumes execution when the after-step state is invalid or the thread has
 * queued callbacks, and otherwise passes the decision on.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  [DebuggerSessionComponent]
  public class ValidityChecksStepHandler<TThread, TAfterStepState, TStepContext>
    : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>

  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ValidityChecksStepHandler<TThread, TAfterStepState, TStepContext>>();

    /// <summary>
    /// Higher values run earlier in Stepper's sorted handler list, so these checks come before
    /// lower-priority handlers.
    /// </summary>
    public int Priority => 6000;

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState threadSteppingState)
    {
      if (!state.IsValid())
      {
        ourLogger.Trace($"After step state is invalid, continue all threads");

        return StepHandleResult.ContinueExecution;
      }
      
      if (state.HasQueuedCallbacks(state.Thread.Thread))
      {
        ourLogger.Trace($"Debugger process has queued callbacks, continue all threads");

        return StepHandleResult.ContinueExecution;
      }

      // ContinueBreaking lets the next handler in priority order decide.
      return StepHandleResult.ContinueBreaking;
    }
  }
}
