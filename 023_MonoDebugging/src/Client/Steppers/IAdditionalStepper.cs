namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// An engine's own way to make a step, tried before the stepper's usual one; false leaves the step to the others.
  /// </summary>
  public interface IAdditionalStepper<TThread, in TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
  {
    bool TryStepInto(TStepContext stepContext);

    bool TryStepOver(TStepContext stepContext);

    bool TryStepOut(TStepContext stepContext);
  }
}
