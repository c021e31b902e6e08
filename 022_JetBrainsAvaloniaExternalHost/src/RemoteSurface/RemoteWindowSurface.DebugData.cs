using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface;

public abstract partial class RemoteWindowSurface
{
  /// <summary>
  /// Logs the state of the window's root and of its framebuffers, as asked by Ctrl+Shift+D in internal mode.
  /// </summary>
  private void DebugData()
  {
    var root = (InputRoot as RiderControlRoot)?.DebugData() ?? "No window root";
    myLogger.Warn($"DEBUG DATA: window {myWindowId}\r\n{root}\r\n{myFrameBufferStorage.DebugData(this)}");
  }
}
