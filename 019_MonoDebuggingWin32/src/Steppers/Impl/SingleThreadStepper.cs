/*
 * Keeps a step on the thread it started from. Before each step-into, step-over or step-out, it
 * records the stepping thread's id. When EnableSingleThreadStepper is on, a step completing on any
 * other thread is answered with ContinueExecution. Smart step-into and debugger break leave the
 * recorded id unchanged.
 */
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class SingleThreadStepper : IStepListener<ICorThread, CorStepContext>,
    IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;

    public SingleThreadStepper(CorDebuggerSession session)
    {
      mySession = session;
    }

    public void BeforeStepInto(CorStepContext stepContext)
    {
      BeforeStep(stepContext.GetThreadId());
    }

    public void BeforeStepOut(CorStepContext stepContext)
    {
      BeforeStep(stepContext.GetThreadId());
    }

    public void BeforeStepOver(CorStepContext stepContext)
    {
      BeforeStep(stepContext.GetThreadId());
    }

    public void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
    {
    }

    public void OnDebuggerBreak()
    {
    }

    private void BeforeStep(long threadId)
    {
      ourLog.WhenTrace()?.Log("BeforeStep");
      myThreadId = threadId;
    }

    private static readonly ILogger ourLog = Logger.GetLogger<SingleThreadStepper>();
    /// <summary>
    /// Written by BeforeStep and read by TryStepComplete; it holds 0 until the first step.
    /// </summary>
    private long myThreadId;

    public int Priority => 5000;

    public StepHandleResult TryStepComplete(CorAfterStepState state, ThreadSteppingState threadSteppingState)
    {
      var isEnabled = mySession.Options.EnableSingleThreadStepper;
      // With the option off, or on the recorded thread, the handler answers ContinueBreaking. For
      // example, a step started on thread 7 that completes on thread 9 gets ContinueExecution.
      if (!isEnabled || state.GetThreadId() == myThreadId)
      {
        ourLog.WhenTrace()?.Log(
          $"{nameof(TryStepComplete)} isEnabled: {isEnabled} {nameof(StepHandleResult.ContinueBreaking)}");
        return StepHandleResult.ContinueBreaking;
      }

      ourLog.WhenTrace()?.Log(
        $"{nameof(TryStepComplete)} isEnabled: {isEnabled} {nameof(StepHandleResult.ContinueExecution)}");
      return StepHandleResult.ContinueExecution;
    }
  }
}
