/*
 * Wraps a raw debugger frame in the matching ICorFrame implementation by probing its COM
 * interfaces, and passes the debug kind through to the wrapper.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.Frames
{
  public static class CorDebugFrameUtils
  {
    [ContractAnnotation("null=>null; notnull=>notnull")]
    public static ICorFrame ToCorFrame([CanBeNull] this ICorDebugFrame corDebugFrame, DebugKind kind)
    {
      if (corDebugFrame == null)
        return null;

      // Probe order matters. IL frames are tested before internal and native ones. An IL frame
      // that also exposes ICorDebugILFrame2 gets the richer CorIlFrame2 wrapper instead of
      // CorIlFrame.
      var corDebugIlFrame = corDebugFrame.QI<ICorDebugILFrame>();
      if (corDebugIlFrame != null)
      {
        var corDebugIlFrame2 = corDebugIlFrame.QI<ICorDebugILFrame2>();
        if (corDebugIlFrame2 != null)
          return new CorIlFrame2(kind, corDebugIlFrame, corDebugIlFrame2);
        
        return new CorIlFrame(kind, corDebugIlFrame);
      }

      var corDebugInternalFrame = corDebugFrame.QI<ICorDebugInternalFrame>();
      if (corDebugInternalFrame != null)
        return new CorInternalFrame(kind, corDebugInternalFrame);
      
      var corDebugNativeFrame = corDebugFrame.QI<ICorDebugNativeFrame>();
      if (corDebugNativeFrame != null)
        return new CorNativeFrame(kind, corDebugNativeFrame);

      // Reached only when none of the three frame interfaces is available. A null input never gets
      // here, because it returns null first.
      throw new System.ArgumentException("Unexpected type of ICorDebugFrame");
    }
  }
}
