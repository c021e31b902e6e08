/*
 * Builds a SoftFramePhysicalAdapter for each frame from the injected value services facade and the
 * session passed to the constructor.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;

namespace Mono.Debugging.Soft.Values
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftFramePhysicalAdapterFactory : IFramePhysicalAdapterFactory<StackFrame>
  {
    [Injected] public IValueServicesFacade<Value> ValueServicesFacade { get; protected internal set; }

    private readonly SoftDebuggerSession mySession;

    public SoftFramePhysicalAdapterFactory(SoftDebuggerSession session)
    {
      mySession = session;
    }

    public IFramePhysicalAdapter CreateAdapter(IStackFrame<StackFrame> frame)
    {
      // ValueServicesFacade must be injected before this call; if it is null, the adapter
      // constructor throws when it reads TypeUniverse.
      return new SoftFramePhysicalAdapter(frame, ValueServicesFacade, mySession);
    }
  }
}
