using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using ThreadState = System.Threading.ThreadState;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// The Mono runtime's threads for the core's threads manager. The soft debugger's agent suspends and resumes the
  /// whole runtime, so single-thread continues and freezing resume or keep all threads together.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftThreadsManager : ThreadsManager<ThreadMirror>
  {
    private readonly SoftDebuggerSession mySession;

    public SoftThreadsManager([NotNull] IThreadShimsFactory<ThreadMirror> threadShimsFactory, [NotNull] SoftDebuggerSession session)
      : base(threadShimsFactory, session)
    {
      mySession = session;
    }

    /// <summary>The thread whose break events are being handled; break events of other threads wait in a queue.</summary>
    [CanBeNull] public ThreadMirror CurrentThread { get; set; }

    /// <summary>The thread of the last break event.</summary>
    [CanBeNull] public ThreadMirror RecentThread { get; set; }

    /// <summary>Lets the runtime run on after an event set that stopped it.</summary>
    public void PumpThreads() => ContinueAllThreadsWithTimeStamp();

    protected override IReadOnlyList<ThreadMirror> GetEngineThreads() => mySession.VirtualMachine.GetThreadsDirectly().ToArray();

    public override void Pause() => mySession.VirtualMachine.Suspend();

    protected override void Continue() => mySession.Resume();

    protected override void ContinueAllThreads() => mySession.Resume();

    protected override void ContinueSingleThread(IThread<ThreadMirror> threadToResume) => mySession.Resume();

    public override void SetOtherThreadsToRunState(ThreadMirror thread)
    {
    }

    public override bool IsThreadSuspended(ThreadMirror thread) => (thread.ThreadState & ThreadState.Suspended) != 0;

    public override ThreadState GetThreadState(ThreadMirror thread) => thread.ThreadState;

    public override bool IsFrozen(IThread<ThreadMirror> thread) => false;

    public override void SetFrozen(IThread<ThreadMirror> thread, bool isFrozen)
    {
    }

    public override bool CanFreezeThreads() => false;
  }
}
