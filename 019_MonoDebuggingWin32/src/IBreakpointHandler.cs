using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// A session component that may claim a runtime breakpoint hit (e.g. one it set itself); asked after the thread's
  /// queued callbacks are dispatched. True: the hit is its own and the debuggee is not stopped for the user.
  /// </summary>
  public interface IBreakpointHandler
  {
    bool TryHandleBreakpoint(ICorThread thread, ICorDebugBreakpoint breakpoint);
  }
}
