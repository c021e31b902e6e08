using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Like <see cref="IBreakpointHandler"/>, but asked first, before the thread's queued callbacks are looked at.
  /// </summary>
  public interface IEarlyBreakpointHandler
  {
    bool TryHandleBreakpoint(ICorThread thread, ICorDebugBreakpoint breakpoint);
  }
}
