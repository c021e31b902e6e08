/*
 * Recognizes stack frames inside ManualResetEventSlim.Wait, so the base processor can treat them
 * as a blocking wait.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.TasksView.FramesProcessing;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
internal class CorManualResetEventSlimWaitProcessor : ManualResetEventSlimWaitProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorManualResetEventSlimWaitProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;
  
  protected override bool IsManualResetEventSlimWait(IStackFrame<ICorFrame> stackFrame)
  {
    // A frame whose function cannot be resolved never matches.
    var function = stackFrame.Frame.GetFunctionSafe();
    if (function == null)
      return false;

    // The function is checked against the full type name and method name, with the session passed
    // for the lookup.
    return CorDebugUtil.Is(function, "System.Threading.ManualResetEventSlim", "Wait", myCorDebuggerSession);
  }
}
