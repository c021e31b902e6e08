/*
 * Turns the core stepper's step into, over and out into the session's Step, each a line-sized
 * runtime step request on the context's thread. The session keeps a single pending request, so
 * each new step disables the previous one first.
 */
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Soft.Steppers
{
  /// <summary>The session's stepper: each step is a line step request of the runtime on the step's thread.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftStepper : Stepper<ThreadMirror, SoftAfterStepState, SoftStepContext>
  {
    private readonly SoftDebuggerSession mySession;

    public SoftStepper(ILogger logger, SoftDebuggerSession session) : base(logger, session, MirrorEqualityComparer<ThreadMirror>.Instance)
    {
      mySession = session;
    }

    protected override void DoStepInto(SoftStepContext stepContext) => mySession.Step(StepDepth.Into, StepSize.Line, stepContext.Thread);

    protected override void DoStepOver(SoftStepContext stepContext) => mySession.Step(StepDepth.Over, StepSize.Line, stepContext.Thread);

    protected override void DoStepOut(SoftStepContext stepContext) => mySession.Step(StepDepth.Out, StepSize.Line, stepContext.Thread);

    /// <summary>
    /// Leaving an ignored frame is a plain step out, so the runtime runs until that frame's method
    /// returns.
    /// </summary>
    protected override void TryLeaveIgnoredFrame(SoftStepContext stepContext) => DoStepOut(stepContext);

    /// <summary>
    /// The session holds one step request for all threads, so deactivating any thread ends
    /// whichever step is pending.
    /// </summary>
    protected override void OnDeactivateThread(ThreadMirror thread) => mySession.DisableStepRequestIfNeeded();
  }
}
