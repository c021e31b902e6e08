using JetBrains.Annotations;
using JetBrains.UI.Interop;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugThreadEx
  {
    /// <summary>The thread's operating-system id, 0 when the API cannot give it.</summary>
    public static uint GetThreadId([NotNull] this ICorDebugThread thread) => thread.GetID(out var id) < 0 ? 0 : id;

    /// <summary>The thread's process; throws when the API cannot give it.</summary>
    public static ICorDebugProcess GetProcess([NotNull] this ICorDebugThread thread)
    {
      thread.GetProcess(out var process).AssertSucceeded("thread.GetProcess()");
      return process;
    }
  }
}
