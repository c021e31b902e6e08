/*
 * Detects async state-machine frames for the shared async frames logic by checking whether a
 * frame's function is a state-machine `MoveNext` method.
 */
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.CallStacks.Async
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorAsyncFramesProvider : AsyncFramesProviderBase<Frames.ICorFrame, ICorValue>
  {
    public new CorDebuggerSession Session => (CorDebuggerSession)base.Session;
    
    public CorAsyncFramesProvider(ILogger logger) : base(logger)
    {
    }

    /// <summary>
    /// A frame whose function cannot be obtained counts as not being a `MoveNext` frame.
    /// </summary>
    protected override bool IsFrameMoveNextMethod(IStackFrame<Frames.ICorFrame> frame)
    {
      var corFunction = frame.Frame.GetFunctionSafe();
      return corFunction != null && corFunction.IsStateMachineMoveNextMethod(Session);
    }
  }
}
