/*
 * Maps debug-data origins and external-code classifications onto stack frame origins. Enum values
 * not listed here throw ArgumentOutOfRangeException.
 */
using System;
using JetBrains.Metadata.Debug;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Utils
{
  public static class StackFrameOriginUtil
  {
    public static StackFrameOrigin ToFrameOrigin(this DebugDataOrigin debugDataOrigin)
    {
      switch (debugDataOrigin)
      {
        case DebugDataOrigin.ORIGINAL:
          return StackFrameOrigin.UserCode;
        // ORIGINAL_LINE_ONLY maps to External, not to UserCode.
        case DebugDataOrigin.ORIGINAL_LINE_ONLY:
          return StackFrameOrigin.External;
        case DebugDataOrigin.DECOMPILED:
          return StackFrameOrigin.Decompiled;
        default:
          throw new ArgumentOutOfRangeException(nameof(debugDataOrigin), debugDataOrigin, null);
      }
    }

    public static StackFrameOrigin ToFrameOrigin(this ExternalCodeInfo info)
    {
      switch (info)
      {
        case ExternalCodeInfo.UserCode:
        // Unsure classifications are treated as user code.
        case ExternalCodeInfo.Unsure:
          return StackFrameOrigin.UserCode;
        case ExternalCodeInfo.ExternalCode:
          return StackFrameOrigin.External;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
