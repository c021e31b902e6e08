/*
 * Extension helpers for CorDebug stack frames. CreateEval starts an evaluation on the frame's
 * thread, reached through its physical adapter. GetFunction returns the function of the underlying
 * ICorFrame.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Values;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Win32 {
  public static class StackFrameEx {
    public static ICorDebugEval CreateEval(this IStackFrame<ICorFrame> stackFrame) {
      // The cast throws InvalidCastException for frames whose physical adapter is not a
      // CorFramePhysicalAdapter.
      var corFrame = (CorFramePhysicalAdapter) stackFrame.ToInternal().PhysicalAdapter;
      return corFrame.Thread.CreateEval();
    }

    public static ICorDebugFunction GetFunction(this IStackFrame stackFrame) {
      // Only frames implementing IStackFrame<ICorFrame> are accepted; others make the cast throw.
      return ((IStackFrame<ICorFrame>) stackFrame).Frame.GetFunction();
    }
  }
}
