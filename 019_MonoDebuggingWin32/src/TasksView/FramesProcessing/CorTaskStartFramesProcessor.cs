/*
 * Recognizes task start frames by matching the Task method ExecuteWithThreadLocal, not a method
 * named Start.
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
internal class CorTaskStartFramesProcessor : TaskStartFramesProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorTaskStartFramesProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;

  protected override bool IsExecuteWithThreadLocal(IStackFrame<ICorFrame> stackFrame)
  {
    var function = stackFrame.Frame.GetFunctionSafe();
    // The && short-circuits, so a frame without a resolvable function returns false before any
    // name check.
    return function != null && CorDebugUtil.IsTaskMethod(function, "ExecuteWithThreadLocal", myCorDebuggerSession);
  }
}
