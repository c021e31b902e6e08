/*
 * Reads the parts common to every frame once, then branches on the frame's kind. An IL frame also
 * records its IP mapping and value descriptions, plus its type parameters when it is an
 * ICorIlFrame2. A native frame records its IP. Any other frame is treated as internal.
 */
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Snapshot
{
  /// <summary>
  /// Records a live frame for later: what it runs and where, and the names, kinds, flags and declared types of its
  /// this, arguments and locals as the frame shows them (not their values).
  /// </summary>
  public static class CorFrameSnapshotUtils
  {
    [NotNull]
    public static CorFrameSnapshotInfo CreateSnapshotInfo([NotNull] IStackFrame<ICorFrame> stackFrame,
      [NotNull] IEvaluationOptions options)
    {
      var frame = stackFrame.Frame;
      var function = frame.GetFunctionSafe();
      var token = frame.GetFunctionTokenSafe();
      var frameType = frame.GetFrameType();
      var isJustMyCode = frame.IsJustMyCodeFrame();
      switch (frame)
      {
        // Locals, arguments and this are kept only as the descriptions CreateValueInfo builds from
        // their key presentation, so the snapshot holds no debuggee values.
        case ICorIlFrame ilFrame:
          var ip = ilFrame.GetIPAndMappingResultSafe();
          var locals = stackFrame.GetLocalVariables2(options).Select(value => CreateValueInfo(value, options)).ToArray();
          var arguments = stackFrame.GetArguments2(options).Select(value => CreateValueInfo(value, options)).ToArray();
          var thisValue = CreateValueInfo(stackFrame.GetThis(options), options);
          return ilFrame is ICorIlFrame2 ilFrame2
            ? new CorIlFrame2SnapshotInfo(ilFrame2.EnumerateTypeParameters().ToArray(), ip, locals, arguments, thisValue,
              function, token, frameType, isJustMyCode)
            : new CorIlFrameSnapshotInfo(ip, locals, arguments, thisValue, function, token, frameType, isJustMyCode);
        case ICorNativeFrame nativeFrame:
          return new CorNativeFrameSnapshotInfo(nativeFrame.GetIP(), function, token, frameType, isJustMyCode);
        // Any frame that is neither IL nor native is cast to ICorInternalFrame, so a frame of some
        // other kind throws an InvalidCastException here.
        default:
          return new CorInternalFrameSnapshotInfo(((ICorInternalFrame) frame).GetInternalFrameType(), function, token,
            frameType, isJustMyCode);
      }
    }

    [CanBeNull]
    private static SnapshotValueInfo CreateValueInfo([CanBeNull] IValue value, [NotNull] IEvaluationOptions options)
    {
      // A missing value, such as an absent this, stays null in the snapshot instead of throwing.
      if (value == null)
        return null;
      var key = value.GetKeyPresentation(options);
      return new SnapshotValueInfo(key.KeyName, key.ValueOriginKind, key.Flags, key.DeclaredType);
    }
  }
}
