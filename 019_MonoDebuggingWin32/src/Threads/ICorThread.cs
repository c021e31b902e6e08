/*
 * Contract for a debugger thread wrapper: the underlying thread, its id, and reading or setting
 * its debug state.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Threads
{
  public interface ICorThread
  {
    [NotNull] ICorDebugThread CorDebugThread { get; }
    uint ThreadId { get; }

    CorDebugThreadState GetDebugState();
    int SetDebugState(CorDebugThreadState state);
  }
}
