/*
 * Handles extra actions for a breakpoint hit and its active frame, returning a flag.
 */
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client {
  public interface IBreakpointAdditionalActionHandler
  {
    bool Handle<TModule>(BreakEvent breakpoint, BreakEventInfo<TModule> breakEventInfo, IStackFrame activeFrame);
  }
}
