/*
 * Recognizes frames running AsyncMethodBuilderCore.MoveNextRunner.Run, so the base processor can
 * handle them when it builds the async graph.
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
internal class CorMoveNextRunnerRunProcessor : MoveNextRunnerRunProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorMoveNextRunnerRunProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;
  
  protected override bool IsMoveNextRunnerRun(IStackFrame<ICorFrame> stackFrame)
  {
    // Functions that cannot be resolved give false and are never passed to the name check.
    var function = stackFrame.Frame.GetFunctionSafe();
    if (function == null)
      return false;

    // The '+' separates the nested MoveNextRunner class from its enclosing AsyncMethodBuilderCore
    // type.
    return CorDebugUtil.Is(function, "System.Runtime.CompilerServices.AsyncMethodBuilderCore+MoveNextRunner", "Run", myCorDebuggerSession);
  }
}
