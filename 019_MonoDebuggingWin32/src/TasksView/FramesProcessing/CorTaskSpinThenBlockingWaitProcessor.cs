/*
 * Recognizes frames inside the Task method SpinThenBlockingWait, so the base processor can mark a
 * thread that is spinning or blocking on a task.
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
internal class CorTaskSpinThenBlockingWaitProcessor : TaskSpinThenBlockingWaitProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorTaskSpinThenBlockingWaitProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;
  
  protected override bool IsSpinThenBlockingWait(IStackFrame<ICorFrame> stackFrame)
  {
    var function = stackFrame.Frame.GetFunctionSafe();
    // The && short-circuits, so a frame without a resolvable function returns false before any
    // name check.
    return function != null && CorDebugUtil.IsTaskMethod(function, "SpinThenBlockingWait", myCorDebuggerSession);
  }
}
