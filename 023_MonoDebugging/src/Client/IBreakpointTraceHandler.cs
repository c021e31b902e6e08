/*
 * Handles a breakpoint trace message within a session and active frame.
 */
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client {
  public interface IBreakpointTraceHandler
  {
    bool DoHandle(BreakEvent be, IStackFrame activeFrame, IDebuggerSession session, string message);
  }
}
