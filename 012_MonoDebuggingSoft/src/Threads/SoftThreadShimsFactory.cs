using System;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>Makes the physical adapter and call stack of a Mono runtime thread.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftThreadShimsFactory : IThreadShimsFactory<ThreadMirror>
  {
    public IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<ThreadMirror> thread) => new SoftThreadPhysicalAdapter(thread.Thread);

    /// <summary>The call stack is the core's frame services over this engine's frame providers, which are not built yet.</summary>
    public ICallStack CreateCallStack(IThread<ThreadMirror> thread) =>
      throw new NotSupportedException("Call stacks wait for the core's CallStack and this engine's frame providers");
  }
}
