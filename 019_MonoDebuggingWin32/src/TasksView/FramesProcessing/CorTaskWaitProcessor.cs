/*
 * Recognizes frames where a thread waits on a task. Which Task method name to match is chosen from
 * the debuggee runtime, so only one name is tried for a given frame.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Autofac;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Debugee;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.TasksView.FramesProcessing;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
internal class CorTaskWaitProcessor : TaskWaitProcessor<ICorValue, ICorThread, ICorFrame>
{
  private readonly CorDebuggerSession myCorDebuggerSession;

  public CorTaskWaitProcessor(CorDebuggerSession session) : base(session) => myCorDebuggerSession = session;
  
  /// <summary>
  /// The Task wait method name depends on the runtime. .NET Framework and .NET Core up to 2.x (or
  /// an unknown version) use InternalWait. Every later runtime uses InternalWaitCore.
  /// </summary>
  protected override bool IsInternalWait(IStackFrame<ICorFrame> stackFrame)
  {
    var function = stackFrame.Frame.GetFunctionSafe();
    // A frame without a resolvable function is never a wait, and the runtime is not queried.
    if (function == null)
      return false;

    var debuggeeRuntime = myCorDebuggerSession.DebugeeRuntime;
    // The Framework check runs first, so a .NET Framework debuggee never consults the Core
    // version. Unsure is grouped with Yes, so the older method name is matched.
    if (debuggeeRuntime.IsDotNetFramework() || debuggeeRuntime.IsDotNetCoreUpTo(2) is TriState.Yes or TriState.Unsure)
      return IsInternalWait(function);
    
    return IsInternalWaitCore(function);
  }

  /// <summary>
  /// The two helpers differ only in the method name passed to IsTaskMethod; each frame is tested
  /// against one of them, never both.
  /// </summary>
  private bool IsInternalWaitCore(ICorDebugFunction function)
  {
    return CorDebugUtil.IsTaskMethod(function, "InternalWaitCore", myCorDebuggerSession);
  }

  private bool IsInternalWait(ICorDebugFunction function)
  {
    return CorDebugUtil.IsTaskMethod(function, "InternalWait", myCorDebuggerSession);
  }
}
