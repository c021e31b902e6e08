/*
 * Recognizes frames of the MoveNext method on the generic AsyncStateMachineBox nested in
 * AsyncTaskMethodBuilder, so the base processor can handle them.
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
internal class CorStateMachineBoxMoveNextFramesProcessor : StateMachineBoxMoveNextProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorStateMachineBoxMoveNextFramesProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;
  
  protected override bool IsStateMachineBoxMoveNext(IStackFrame<ICorFrame> stackFrame)
  {
    // A frame whose function cannot be resolved never matches.
    var function = stackFrame.Frame.GetFunctionSafe();
    if (function == null)
      return false;

    // The names use metadata form: `1 marks one generic parameter on each type and '+' marks
    // nesting, so the box is matched as an open generic type.
    return CorDebugUtil.Is(function, "System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1+AsyncStateMachineBox`1", "MoveNext", myCorDebuggerSession);
  }
}
