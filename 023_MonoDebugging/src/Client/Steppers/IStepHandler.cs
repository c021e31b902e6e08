namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Decides what happens when a step completes; the stepper asks the handlers by descending priority
  /// until one gives an answer other than <see cref="StepHandleResult.ContinueBreaking"/>.
  /// </summary>
  public interface IStepHandler<TThread, in TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    int Priority { get; }

    StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState threadSteppingState);
  }
}
