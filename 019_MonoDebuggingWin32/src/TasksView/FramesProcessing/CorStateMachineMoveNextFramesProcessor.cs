/*
 * Recognizes frames that execute an async state machine's MoveNext method, with the decision made
 * by CorDebugUtil using the session.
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
internal class CorStateMachineMoveNextFramesProcessor : StateMachineMoveNextProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorStateMachineMoveNextFramesProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;

  protected override bool IsStateMachineMoveNext(IStackFrame<ICorFrame> stackFrame)
  {
    var function = stackFrame.Frame.GetFunctionSafe();
    // The && short-circuits, so a frame without a resolvable function returns false without
    // calling the utility.
    return function != null && CorDebugUtil.IsStateMachineMoveNextMethod(function, myCorDebuggerSession);
  }
}
