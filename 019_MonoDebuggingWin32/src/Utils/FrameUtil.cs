using System.Diagnostics;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Utils
{
  /// <summary>
  /// Where a frame stands in the sources (its sequence point), whose code it runs (its origin), and whether user code
  /// calls it.
  /// </summary>
  public static class FrameUtil
  {
    /// <summary>
    /// The sequence point the frame's IL offset falls in: the last one that starts at or before it. A frame below the top
    /// stands at the return address, after its call, so the offset before it is looked up. With
    /// <paramref name="validLocation"/> hidden points are passed over for the visible line before them. Null for frames
    /// other than IL, without symbols or without an offset.
    /// </summary>
    [CanBeNull]
    public static IManagedSequencePoint GetSequencePoint([NotNull] this ICorFrame frame,
      [CanBeNull] IReadonlyModuleSymbols moduleSymbols, SymbolsSourceType symbolsSourceType, bool isTopFrame,
      bool validLocation)
    {
      if (moduleSymbols == null || frame is not ICorIlFrame ilFrame || ilFrame.GetIPAndMappingResultSafe() is not { } ip)
        return null;
      var method = moduleSymbols.GetMethod(frame.GetFunctionTokenSafe(), symbolsSourceType);
      if (method == null)
        return null;
      var offset = isTopFrame || ip.IP == 0 ? (int) ip.IP : (int) ip.IP - 1;
      IManagedSequencePoint found = null;
      foreach (var point in method.SequencePoints)
      {
        if (point.Offset > offset)
          break;
        if (!validLocation || !point.IsHidden)
          found = point;
      }
      return found;
    }

    /// <summary>
    /// A debugger-hidden method is external code; otherwise the sources tell (decompiled, line-only), and original
    /// sources are the user's only when the external-code rules say so: else the code is someone else's, with symbols.
    /// </summary>
    public static StackFrameOrigin GetFrameOrigin([NotNull] this ICorFrame frame,
      [NotNull] IManagedSequencePoint sequencePoint, bool isDebuggerHidden,
      [NotNull] CorExternalCodeInfoProvider externalCodeInfoProvider)
    {
      if (isDebuggerHidden)
        return StackFrameOrigin.External;
      var origin = sequencePoint.Document.Origin.ToFrameOrigin();
      if (origin == StackFrameOrigin.UserCode && externalCodeInfoProvider.GetFrameInfo(frame) == ExternalCodeInfo.ExternalCode)
        return StackFrameOrigin.Normal;
      return origin;
    }

    public static bool IsDebuggerHidden([NotNull] IMetadataMethod method, [NotNull] CorDebuggerSession session) =>
      method.HasAttributeOfTypes(typeof(DebuggerHiddenAttribute));

    /// <summary>Whether a frame that called <paramref name="frame"/> (on the thread's stack below it) runs user code.</summary>
    public static bool HasUserCodeFramesBefore([NotNull] ICorDebugThread thread, [NotNull] ICorDebugFrame frame,
      [NotNull] CorDebuggerSession session, [NotNull] CorExternalCodeInfoProvider externalCodeInfoProvider)
    {
      for (var caller = frame.ToCorFrame(session.DebugKind).GetCallerSafe(); caller != null; caller = caller.GetCallerSafe())
      {
        if (externalCodeInfoProvider.GetFrameInfo(caller) == ExternalCodeInfo.UserCode)
          return true;
      }
      return false;
    }
  }
}
