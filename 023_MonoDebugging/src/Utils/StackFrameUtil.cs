/*
 * Extension predicates over a stack frame's origin and kind. Every non-UserCode origin counts as
 * non-user code.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Utils
{
  public static class StackFrameUtil
  {
    /// <summary>
    /// Despite its name, this returns exactly the result of IsUserCode.
    /// </summary>
    [Obsolete("Use IsUserCode method")]
    public static bool IsInternal([NotNull] this IStackFrame frame)
      => IsUserCode(frame);
    
    public static bool IsUserCode([NotNull] this IStackFrame frame)
      => frame.Properties.FrameOrigin == StackFrameOrigin.UserCode;

    /// <summary>
    /// Returns <c>true</c> if the frame is <see cref="StackFrameOrigin.External"/> or <see cref="StackFrameOrigin.Decompiled"/>.
    /// </summary>
    public static bool IsNonUserCode([NotNull] this IStackFrame frame)
      => !IsUserCode(frame);

    public static bool IsExternal([NotNull] this IStackFrame frame)
      => frame.Properties.FrameOrigin == StackFrameOrigin.External;

    public static bool IsDecompiled([NotNull] this IStackFrame frame)
      => frame.Properties.FrameOrigin == StackFrameOrigin.Decompiled;

    /// <summary>
    /// Reads FrameKind rather than FrameOrigin, so this is independent of the origin predicates
    /// above.
    /// </summary>
    public static bool IsNative([NotNull] this IStackFrame frame)
      => frame.Properties.FrameKind == StackFrameKind.NativeFrame;
  }
}
