/*
 * Tracks the debuggee's threads and the active thread. An untyped view covers lookup and the
 * breakpoint policy for other threads. A typed view adds suspension state, freezing, and pause and
 * continue operations.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Backend.Threads;

public interface IThreadsManager
{
    [CanBeNull]
    IThread ActiveThread { get; }
    
    void SetActiveThread(long id);

    [CanBeNull]
    IThread GetThreadById(long id);

    [NotNull, ItemNotNull]
    IReadOnlyList<IThread> Threads { get; }
    
    void SetIgnoreBreakpointsOnOtherThreads(bool value);

    [CanBeNull]
    IThread GetThreadToFollow();
}

public interface IThreadsManager<TThread> : IThreadsManager
{
    /// <summary>
    /// The contract annotation ties nullness together: a null raw thread yields null, and a
    /// non-null one yields a non-null wrapper.
    /// </summary>
    [CanBeNull, ContractAnnotation("thread: null => null; thread: notnull => notnull")]
    IThread<TThread> GetThread([CanBeNull] TThread thread);

    /// <summary>
    /// These new members hide the base members of the same names and give them typed return types.
    /// </summary>
    [CanBeNull]
    new IThread<TThread> GetThreadById(long id);
    
    [NotNull, ItemNotNull]
    new IReadOnlyList<IThread<TThread>> Threads { get; }
    
    [CanBeNull]
    new IThread<TThread> ActiveThread { get; }

    /// <summary>
    /// Both overloads accept null.
    /// </summary>
    void SetActiveThread([CanBeNull] IThread<TThread> thread);

    void SetActiveThread([CanBeNull] TThread thread);
    
    void Pause();

    void ContinueAllThreadsWithTimeStamp();

    void ContinueWithTimeStamp();

    void ContinueSingleThreadWithTimeStamp(IThread<TThread> threadToResume);

    void SetOtherThreadsToRunState(TThread thread);
    
    bool IsThreadSuspended([NotNull] IThread<TThread> thread);

    bool IsThreadSuspended([NotNull] TThread thread);
    
    ThreadState GetThreadState([NotNull] IThread<TThread> thread);

    ThreadState GetThreadState([NotNull] TThread thread);
    
    /// <summary>
    /// Freezing is set per thread; CanFreezeThreads reports whether freezing is available at all.
    /// </summary>
    bool IsFrozen(IThread<TThread> thread);
    void SetFrozen(IThread<TThread> thread, bool isFrozen);
    
    bool CanFreezeThreads();
}
