/*
 * Builds the pieces the core needs for a runtime thread: an adapter that reads the thread's ids,
 * name and frames, and a call stack. The call stack uses the injected session and frame services,
 * which must be set before the first CreateCallStack call.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>Makes the physical adapter and call stack of a Mono runtime thread.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftThreadShimsFactory : IThreadShimsFactory<ThreadMirror>
  {
    public IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<ThreadMirror> thread) => new SoftThreadPhysicalAdapter(thread.Thread);

    [Injected] public SoftDebuggerSession Session { get; protected internal set; }

    [Injected] public IStackFrameServicesFacade<StackFrame> FrameServicesFacade { get; protected internal set; }

    public ICallStack CreateCallStack(IThread<ThreadMirror> thread) => new CallStack<ThreadMirror, StackFrame>(thread, Session, FrameServicesFacade);
  }
}
