using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>A session component that may claim a breakpoint hit for itself; a claimed hit lets the runtime run on without a stop.</summary>
  public interface IBreakpointHandler
  {
    bool HandleBreakpoint(BreakpointEvent breakpointEvent);
  }
}
