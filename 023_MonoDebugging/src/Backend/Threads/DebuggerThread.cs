/*
 * Wraps one engine thread. The physical adapter and the call stack are each made once per wrapper,
 * on first use, by the shims factory. Id and ActiveException go through the adapter on every read.
 * ThreadsManager keeps one wrapper per engine thread and clears them all before continuing, so
 * what is cached here lasts for a single stop.
 */
using System;
using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.Threads;

/// <summary>
/// One debuggee thread as the debugger shows it while the debuggee is stopped: id, active exception and
/// call stack come from what the engine makes for it.
/// </summary>
public class DebuggerThread<TThread> : IThread<TThread>
{
    private readonly IThreadsManager<TThread> myThreadsManager;
    private readonly Lazy<IThreadPhysicalAdapter> myPhysicalAdapter;
    private readonly Lazy<ICallStack> myCallStack;

    public DebuggerThread(TThread thread, IThreadShimsFactory<TThread> threadShimsFactory, IThreadsManager<TThread> threadsManager)
    {
        Thread = thread;
        myThreadsManager = threadsManager;
        // Passing this lets the adapter and call stack reach back to the thread; CallStack, for
        // one, casts it to DebuggerThread to get the adapter.
        myPhysicalAdapter = new Lazy<IThreadPhysicalAdapter>(() => threadShimsFactory.CreatePhysicalAdapter(this));
        myCallStack = new Lazy<ICallStack>(() => threadShimsFactory.CreateCallStack(this));
    }

    public TThread Thread { get; }

    public IThreadPhysicalAdapter PhysicalAdapter => myPhysicalAdapter.Value;

    public long Id => PhysicalAdapter.GetId();

    public ICallStack CallStack => myCallStack.Value;

    public IValueReference ActiveException => PhysicalAdapter.GetActiveExceptionReference();

    public System.Threading.ThreadState GetState() => myThreadsManager.GetThreadState(Thread);

    /// <summary>
    /// Wrappers of the same engine thread are equal even when ThreadsManager has made new ones
    /// after a continue. Id is not compared, since reading it would call the engine.
    /// </summary>
    public override bool Equals(object obj) => obj is DebuggerThread<TThread> other && EqualityComparer<TThread>.Default.Equals(Thread, other.Thread);

    public override int GetHashCode() => EqualityComparer<TThread>.Default.GetHashCode(Thread);

    /// <summary>
    /// Reading Id here creates the physical adapter if it doesn't exist yet.
    /// </summary>
    public override string ToString() => $"Thread {Id}";
}
