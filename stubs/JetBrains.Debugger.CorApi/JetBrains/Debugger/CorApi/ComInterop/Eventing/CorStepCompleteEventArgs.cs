// Stand-in for the CLR debugging API binding's managed callback event arguments CorStepCompleteEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorStepCompleteEventArgs : CorEventArgs
  {
    public ICorDebugStepper Stepper { get; set; }
    public CorDebugStepReason StepReason { get; set; }
  }
}
