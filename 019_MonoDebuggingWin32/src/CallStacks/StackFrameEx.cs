/*
 * Extension helpers that reach the Cor debugger objects behind a generic stack frame by casting
 * the frame, its physical adapter or its call stack's thread to Cor-specific types. Each cast
 * throws when the frame does not come from the Cor backend. CorILFrame additionally returns null
 * for a Cor frame that is not an IL frame.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32.CallStacks
{
  public static class StackFrameEx
  {
    [NotNull]
    public static ICorFrame CorFrame(this IStackFrame stackFrame)
    {
      return ((IStackFrame<ICorFrame>) stackFrame).Frame;
    }

    [CanBeNull]
    public static ICorIlFrame CorILFrame(this IStackFrame stackFrame)
    {
      return stackFrame.CorFrame() as ICorIlFrame;
    }

    /// <summary>
    /// The frame's physical adapter must be a CorFramePhysicalAdapter; the app domain is read from
    /// it.
    /// </summary>
    public static ICorDebugAppDomain GetCorAppDomain([NotNull] this IStackFrame frame)
    {
      return ((CorFramePhysicalAdapter) frame.ToInternal().PhysicalAdapter).AppDomain;
    }

    public static ICorThread GetCorThread([NotNull] this IStackFrame stackFrame) =>
      ((IThread<ICorThread>) stackFrame.CallStack.Thread).Thread;

    /// <summary>
    /// The evaluation is created on the frame's thread, found through the call stack, not on the
    /// frame itself.
    /// </summary>
    public static ICorDebugEval CreateEval([NotNull] this IStackFrame stackFrame) =>
      stackFrame.GetCorThread().CorDebugThread.CreateEval();

    public static ICorDebugModule GetCorModule(this IStackFrame stackFrame) => stackFrame.GetFunction().GetModule();
  }
}
