/*
 * Mutable per-thread flags that step handlers read and clear after a step.
 */
namespace Mono.Debugging.Client.Steppers
{
  public class ThreadSteppingState
  {
    public bool AutoStepInto;
    public bool StepInsideDebuggerHidden;
  }
}
