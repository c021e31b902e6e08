using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugThreadEx
  {
    /// <summary>The thread's operating-system id, 0 when the API cannot give it.</summary>
    public static uint GetThreadId([NotNull] this ICorDebugThread thread) => thread.GetID(out var id) < 0 ? 0 : id;
  }
}
