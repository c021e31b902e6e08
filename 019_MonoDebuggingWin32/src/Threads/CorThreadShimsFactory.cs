/*
 * Builds the per-thread helpers for a debugger session: a physical adapter and a call stack for a
 * given thread. Its dependencies arrive through injected properties. These must be set before
 * either method is called, because they are passed straight into the new objects. Each call
 * creates a new instance, and nothing but these injected services is shared between threads.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CallStacks.Exceptions;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Threads
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorThreadShimsFactory : IThreadShimsFactory<ICorThread>
  {
    [Injected]
    public CorDebuggerSession Session { get; protected internal set; }

    [Injected]
    public ITypeUniverse TypeUniverse { get; protected internal set; }

    [Injected]
    public IValueRoleFactory<ICorValue> RoleFactory { get; protected internal set; }

    [Injected]
    public IStackWalkerFactory StackWalkerFactory { get; protected internal set; }

    [Injected]
    public IStackFrameServicesFacade<ICorFrame> FrameServicesFacade { get; protected internal set; }

    [Injected]
    public CorExceptionFramesProvider ExceptionFramesProvider { get; protected internal set; }

    public IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<ICorThread> thread) =>
      new CorThreadPhysicalAdapter(thread, Session, TypeUniverse, RoleFactory, StackWalkerFactory,
        ExceptionFramesProvider);

    public ICallStack CreateCallStack(IThread<ICorThread> thread) =>
      new CallStack<ICorThread, ICorFrame>(thread, Session, FrameServicesFacade);
  }
}
