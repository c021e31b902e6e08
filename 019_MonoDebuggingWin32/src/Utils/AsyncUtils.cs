using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;

namespace Mono.Debugging.Win32.Utils
{
  public static class AsyncUtils
  {
    /// <summary>
    /// The IL offset in the state machine's MoveNext where it awaits in the given state: the state numbers the
    /// method's awaits, whose yield offsets the symbols list in order. -1 for a state that is not awaiting (running,
    /// finished) or past the listed awaits.
    /// </summary>
    public static int GetAwaitILOffset(int state, [NotNull] AsyncMethodSteppingInformationData steppingInformation,
      [CanBeNull] ICorDebugCode ilCode) =>
      state >= 0 && state < steppingInformation.YieldOffsets.Length ? steppingInformation.YieldOffsets[state] : -1;
  }
}
