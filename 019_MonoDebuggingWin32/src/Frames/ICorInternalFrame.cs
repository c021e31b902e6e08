using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>A frame the runtime inserts (a transition between managed and native code, and the like).</summary>
  public interface ICorInternalFrame : ICorFrame
  {
    CorDebugInternalFrameType GetInternalFrameType();
  }
}
