using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.CallStacks
{
  // It's a CorDebugger-specific var/param provider
  // For other debugger implementations one must implement similar provider and use it to form frame properties (local vars and params).
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStackFrameValuesProvider : GenericFrameValuesProvider<ICorFrame, ICorValue>
  {
    /// <summary>
    /// Applies only to IL frames, which are the only ones whose locals and parameters this provider
    /// can read.
    /// </summary>
    private readonly CorDebuggerSession mySession;

    public CorStackFrameValuesProvider([NotNull] CorDebuggerSession session, [NotNull] ILogger logger)
      : base(logger)
    {
      mySession = session;
    }

    /// <summary>
    /// Native and internal frames are left to other providers because they have no IL locals.
    /// </summary>
    public override bool IsApplicable([NotNull] IStackFrame<ICorFrame> frame)
    {
      return base.IsApplicable(frame) && frame.Frame is ICorIlFrame;
    }
  }
}
