namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// What the stepper does after a step completed: break, go on running, or step again in some way.
  /// Engines may add <see cref="IgnoreBreakpoints"/> to a result.
  /// </summary>
  public enum StepHandleResult
  {
    None = 0,
    /// <summary>This handler has no answer; the next one is asked.</summary>
    ContinueBreaking = 1,
    StopExecution = 2,
    StopOnLeafFrame = 3,
    ContinueExecution = 4,
    ResumeExecution = 5,
    ContinueExecutionAndTryStepInto = 6,
    ContinueExecutionAndTryStepIntoIfFinished = 7,
    ContinueExecutionAndTryStepOut = 8,
    ContinueExecutionAndTryStepOutIfFinished = 9,
    StepInto = 10,
    StepIntoWithAutoStepInto = 11,
    StepOver = 12,
    StepOut = 13,
    StepOutWithAutoStepInto = 14,
    StepAgain = 15,
    LeaveIgnoredFrame = 16,
    LeaveIgnoredFrameWithAutoStepInto = 17,
    LeaveIgnoredFrameWithDebuggerInsideDebuggerHidden = 18,
    WaitForExtraStep = 19,
    Ignore = 20,
    IgnoreBreakpoints = 1 << 8,
  }
}
