/*
 * Base for work created from one runtime callback. It records when the task was created and runs
 * subclass logic on the main debugger thread. Subclasses can then resume the debuggee through
 * ContinueIfNecessary.
 */
using System.Diagnostics;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  public abstract class RuntimeTask<TArg> where TArg : CorEventArgs
  {
    protected readonly CorDebuggerSession mySession;
    protected readonly TArg myArg;

    public long TimeStamp { get; }

    public void Run()
    {
      mySession.QueuedTasks.AssertMainThread();
      // The construction timestamp, not the run time, is reported, so the threads manager sees
      // when the task was created.
      ThreadsManager.RuntimeEvent(TimeStamp);
      DoRun();
    }

    protected abstract void DoRun();

    protected RuntimeTask(CorDebuggerSession session, TArg arg)
    {
      mySession = session;
      myArg = arg;
      TimeStamp = Stopwatch.GetTimestamp();
    }

    protected Win32.Threads.CorThreadsManager ThreadsManager => (Win32.Threads.CorThreadsManager) mySession.ThreadsManager;

    public override string ToString() => myArg.CallbackType.ToString();

    protected void ContinueIfNecessary()
    {
      if (ShouldContinue())
        mySession.ThreadsManager.ContinueWithTimeStamp();
    }

    /// <summary>
    /// Resumes only for DebugIde sessions, and only when the handler left Continue set.
    /// </summary>
    private bool ShouldContinue()
    {
      return mySession.Options.DebugKind == Client.DebuggerOptions.DebugKind.DebugIde
             && myArg.Continue;
    }
  }
}
