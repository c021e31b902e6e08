namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Told by the stepper before each kind of step starts.
  /// </summary>
  public interface IStepListener<TThread, in TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
  {
    void BeforeStepInto(TStepContext stepContext);

    void BeforeStepOver(TStepContext stepContext);

    void BeforeStepOut(TStepContext stepContext);

    void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo);

    /// <summary>The debuggee stopped for another reason while a step was going on.</summary>
    void OnDebuggerBreak();
  }
}
