namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// An engine's own reason to step through the code a step stopped in, besides the usual ones.
  /// </summary>
  public interface ICustomShouldStepThroughHandler<TThread, in TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    bool ShouldStepThrough(TAfterStepState state);
  }
}
