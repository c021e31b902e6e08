using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using ThreadState = System.Threading.ThreadState;

namespace Mono.Debugging.Backend.Threads;

/// <summary>
/// The engine-neutral half of a session's threads: one wrapper per engine thread while the debuggee is
/// stopped (made again after it ran), the active thread, following one thread, and continuing unless a
/// continue handler takes the continue over. The engine lists, pauses, resumes and freezes its threads.
/// </summary>
public abstract class ThreadsManager<TThread> : IThreadsManager<TThread>
{
    private readonly IThreadShimsFactory<TThread> myThreadShimsFactory;
    private readonly ConcurrentDictionary<TThread, IThread<TThread>> myThreads = new ConcurrentDictionary<TThread, IThread<TThread>>();
    private TThread myActiveThread;
    private bool myIgnoreBreakpointsOnOtherThreads;

    protected ThreadsManager(IThreadShimsFactory<TThread> threadShimsFactory, IDebuggerSession session)
    {
        myThreadShimsFactory = threadShimsFactory;
        Session = session;
    }

    protected IDebuggerSession Session { get; }

    [Injected] public IEnumerable<IContinueHandler> ContinueHandlers { get; set; } = Array.Empty<IContinueHandler>();

    public IThread<TThread> GetThread(TThread thread) =>
        thread == null ? null : myThreads.GetOrAdd(thread, t => new DebuggerThread<TThread>(t, myThreadShimsFactory, this));

    public IReadOnlyList<IThread<TThread>> Threads => GetEngineThreads().Select(GetThread).ToList();

    public IThread<TThread> GetThreadById(long id) => Threads.FirstOrDefault(thread => thread.Id == id);

    public IThread<TThread> ActiveThread => GetThread(myActiveThread);

    public void SetActiveThread(IThread<TThread> thread) => myActiveThread = thread == null ? default : thread.Thread;

    public void SetActiveThread(TThread thread) => myActiveThread = thread;

    public void SetActiveThread(long id) => SetActiveThread(GetThreadById(id));

    public void SetIgnoreBreakpointsOnOtherThreads(bool value) => myIgnoreBreakpointsOnOtherThreads = value;

    /// <summary>The thread whose breakpoints alone stop the debuggee: the active one, while others are ignored.</summary>
    public Client.Threads.IThread GetThreadToFollow() => myIgnoreBreakpointsOnOtherThreads ? ActiveThread : null;

    /// <summary>Continues the debuggee (only the followed thread when one is followed).</summary>
    public void ContinueWithTimeStamp()
    {
        if (!BeforeContinue())
            return;
        var followed = myIgnoreBreakpointsOnOtherThreads ? ActiveThread : null;
        if (followed != null)
            ContinueSingleThread(followed);
        else
            Continue();
    }

    /// <summary>Continues every thread, frozen ones too as the engine decides.</summary>
    public void ContinueAllThreadsWithTimeStamp()
    {
        if (BeforeContinue())
            ContinueAllThreads();
    }

    public void ContinueSingleThreadWithTimeStamp(IThread<TThread> threadToResume)
    {
        if (BeforeContinue())
            ContinueSingleThread(threadToResume);
    }

    /// <summary>False when a continue handler took the continue over; else the wrappers of this stop are dropped.</summary>
    private bool BeforeContinue()
    {
        if (ContinueHandlers.Any(handler => handler.InterceptContinue()))
            return false;
        myThreads.Clear();
        return true;
    }

    public bool IsThreadSuspended(IThread<TThread> thread) => IsThreadSuspended(thread.Thread);

    public ThreadState GetThreadState(IThread<TThread> thread) => GetThreadState(thread.Thread);

    protected abstract IReadOnlyList<TThread> GetEngineThreads();

    public abstract void Pause();

    protected abstract void Continue();

    protected abstract void ContinueAllThreads();

    protected abstract void ContinueSingleThread(IThread<TThread> threadToResume);

    public abstract void SetOtherThreadsToRunState(TThread thread);

    public abstract bool IsThreadSuspended(TThread thread);

    public abstract ThreadState GetThreadState(TThread thread);

    public abstract bool IsFrozen(IThread<TThread> thread);

    public abstract void SetFrozen(IThread<TThread> thread, bool isFrozen);

    public abstract bool CanFreezeThreads();

    Client.Threads.IThread IThreadsManager.ActiveThread => ActiveThread;

    Client.Threads.IThread IThreadsManager.GetThreadById(long id) => GetThreadById(id);

    IReadOnlyList<Client.Threads.IThread> IThreadsManager.Threads => Threads;
}
