using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Snapshot;

namespace Mono.Debugging.Win32.Values
{
  /// <summary>
  /// Makes each frame's adapter for the session: a recorded exception frame gets the adapter that gives its recorded this.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorFramePhysicalAdapterFactory : IFramePhysicalAdapterFactory<ICorFrame>
  {
    [Injected] public IValueServicesFacade<ICorValue> ValueServicesFacade { get; protected internal set; }

    private readonly CorDebuggerSession mySession;

    public CorFramePhysicalAdapterFactory(CorDebuggerSession session)
    {
      mySession = session;
    }

    public IFramePhysicalAdapter CreateAdapter(IStackFrame<ICorFrame> frame) =>
      frame.Frame is CorFrameSnapshotBase
        ? new CorFrameSnapshotPhysicalAdapter(frame, ValueServicesFacade, mySession)
        : new CorFramePhysicalAdapter(frame, ValueServicesFacade, mySession);
  }
}
