/*
 * Wraps a frame the runtime inserts, reporting InternalFrame as its kind and reading its internal
 * kind from the API.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.Frames
{
  internal class CorInternalFrame : CorFrameBase, ICorInternalFrame
  {
    private readonly ICorDebugInternalFrame myInternalFrame;

    public CorInternalFrame(DebugKind kind, [NotNull] ICorDebugInternalFrame internalFrame) : base(kind, internalFrame)
    {
      myInternalFrame = internalFrame;
    }

    public override ICorDebugFrameEx.CorFrameType GetFrameType() => ICorDebugFrameEx.CorFrameType.InternalFrame;

    public CorDebugInternalFrameType GetInternalFrameType()
    {
      // Throws when the API fails to give the kind.
      myInternalFrame.GetFrameType(out var type).AssertSucceeded("myInternalFrame.GetFrameType(out type)");
      return type;
    }

    /// <summary>
    /// Two wrappers are equal only when both are internal frames over the same API object;
    /// GetHashCode uses that object's hash, so equal wrappers hash alike.
    /// </summary>
    public override bool Equals(ICorFrame other) => other is CorInternalFrame frame && Equals(myInternalFrame, frame.myInternalFrame);

    public override bool Equals(object obj) => obj is ICorFrame other && Equals(other);

    public override int GetHashCode() => myInternalFrame.GetHashCode();
  }
}
