/*
 * Marks, for sessions of the Cor debugger type, a native-frame values provider over Cor frames and
 * values. All of its behaviour comes from the generic base, which receives only the logger.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.CallStacks
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorNativeFrameValuesProvider : NativeFrameValuesProvider<ICorFrame, ICorValue>
  {
    private readonly CorDebuggerSession mySession;

    public CorNativeFrameValuesProvider([NotNull] CorDebuggerSession session, [NotNull] ILogger logger) : base(logger)
    {
      mySession = session;
    }

  }
}
