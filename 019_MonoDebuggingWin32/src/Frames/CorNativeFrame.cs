/*
 * Wraps a native frame, reporting NativeFrame as its kind and reading its instruction pointer from
 * the API.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.Frames
{
  internal class CorNativeFrame : CorFrameBase, ICorNativeFrame
  {
    private readonly ICorDebugNativeFrame myNativeFrame;

    public CorNativeFrame(DebugKind kind, [NotNull] ICorDebugNativeFrame nativeFrame) : base(kind, nativeFrame)
    {
      myNativeFrame = nativeFrame;
    }

    public override ICorDebugFrameEx.CorFrameType GetFrameType() => ICorDebugFrameEx.CorFrameType.NativeFrame;

    public uint GetIP()
    {
      // Throws when the API fails to give the pointer.
      myNativeFrame.GetIP(out var ip).AssertSucceeded("myNativeFrame.GetIP(out ip)");
      return ip;
    }

    /// <summary>
    /// Equal only when both are native frames over the same API object; GetHashCode uses that
    /// object's hash to match.
    /// </summary>
    public override bool Equals(ICorFrame other) => other is CorNativeFrame frame && Equals(myNativeFrame, frame.myNativeFrame);

    public override bool Equals(object obj) => obj is ICorFrame other && Equals(other);

    public override int GetHashCode() => myNativeFrame.GetHashCode();
  }
}
