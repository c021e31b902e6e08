/*
 * When a step into, out or over starts, the listener subscribes to function-remap-complete events
 * for the duration of that step only. When a remap completes, it ends the subscription, keeps the
 * process stopped, refreshes the session's thread state and raises a step-completed event for the
 * remapped thread. A debugger break also ends the current subscription, so a stale handler cannot
 * fire later.
 */
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class EncStepperListener : IStepListener<ICorThread, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;
    private readonly SequentialLifetimes myLifetimes;

    public EncStepperListener(CorDebuggerSession session)
    {
      mySession = session;
      myLifetimes = new SequentialLifetimes(session.Lifetime);
    }

    public void BeforeStepInto(CorStepContext stepContext)
    {
      BeforeStep();
    }

    public void BeforeStepOut(CorStepContext stepContext)
    {
      BeforeStep();
    }

    public void BeforeStepOver(CorStepContext stepContext)
    {
      BeforeStep();
    }

    public void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
    {
    }

    public void OnDebuggerBreak()
    {
      myLifetimes.TerminateCurrent();
    }

    private void BeforeStep()
    {
      // Next() ends the previous step's lifetime before starting a new one, so at most one remap
      // handler is subscribed at a time.
      var throuhtLifetime = myLifetimes.Next();
      mySession.EventProcessor.OnFunctionRemapCompleteCalled.Advise(throuhtLifetime, e =>
      {
        // Terminating first makes the handler run at most once per step.
        myLifetimes.TerminateCurrent();
        // Setting Continue to false leaves the process stopped, so the remap is reported to the
        // client as a completed step.
        e.Continue = false;
        var thread = CorThread.Create(e.Thread);
        mySession.ResetTimeStampHandlesAndThreads();
        var corDebuggerThread = mySession.ThreadsManager.GetThread(thread);
        var trg = new StepCompletedTargetEventArgs(null)
        {
          Process = mySession.GetProcessInfo(),
          Thread = corDebuggerThread,
        };
        mySession.OnTargetEvent(trg);
      });
    }
  }
}
