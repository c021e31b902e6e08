namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// A step ended; carries the stepper's log of the step, when it keeps one.
  /// </summary>
  public class StepCompletedTargetEventArgs : TargetEventArgs
  {
    public StepCompletedTargetEventArgs(string stepLog) : base(TargetEventType.TargetStopped)
    {
      StepLog = stepLog;
    }

    public string StepLog { get; }
  }
}
