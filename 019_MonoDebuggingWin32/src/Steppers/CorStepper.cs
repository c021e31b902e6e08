using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers
{
  /// <summary>
  /// The session's stepper: each thread steps with one runtime stepper of its own (made on the first step, dropped
  /// when the thread's stepping is deactivated); a step the extra steppers leave is a plain runtime step.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStepper : Stepper<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;
    private readonly Dictionary<ICorThread, ICorDebugStepper> myThreadSteppers = new Dictionary<ICorThread, ICorDebugStepper>();

    public CorStepper(ILogger logger, CorDebuggerSession session) : base(logger, session, EqualityComparer<ICorThread>.Default)
    {
      mySession = session;
    }

    /// <summary>The thread's runtime stepper, made on first use and kept until the thread's stepping ends.</summary>
    public ICorDebugStepper GetTempStepper(ICorThread thread)
    {
      if (!myThreadSteppers.TryGetValue(thread, out var stepper))
      {
        thread.CorDebugThread.CreateStepper(out stepper);
        myThreadSteppers[thread] = stepper;
      }
      return stepper;
    }

    protected override void DoStepInto(CorStepContext stepContext) => Step(stepContext, 1);

    protected override void DoStepOver(CorStepContext stepContext) => Step(stepContext, 0);

    protected override void DoStepOut(CorStepContext stepContext)
    {
      stepContext.Stepper.StepOut();
      mySession.ThreadsManager.ContinueWithTimeStamp();
    }

    protected override void TryLeaveIgnoredFrame(CorStepContext stepContext) => DoStepOut(stepContext);

    protected override void OnDeactivateThread(ICorThread thread)
    {
      if (myThreadSteppers.Remove(thread, out var stepper))
        stepper.Deactivate();
    }

    private void Step(CorStepContext stepContext, int stepIn)
    {
      stepContext.Stepper.Step(stepIn);
      mySession.ThreadsManager.ContinueWithTimeStamp();
    }
  }
}
