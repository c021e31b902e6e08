/*
 * Immutable value bundling the thread and IL frame whose instruction pointer moved, together with
 * the IL offsets before and after the move.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  public struct FrameIPChangeArg
  {
    public ICorDebugThread Thread { get; }
    public ICorDebugILFrame Frame { get; }
    public int OldOffset { get; }
    public int NewOffset { get; }

    public FrameIPChangeArg(ICorDebugThread thread, ICorDebugILFrame frame, int oldOffset, int newOffset)
    {
      Thread = thread;
      Frame = frame;
      OldOffset = oldOffset;
      NewOffset = newOffset;
    }
  }
}
