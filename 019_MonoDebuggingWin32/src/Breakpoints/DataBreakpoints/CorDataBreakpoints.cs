using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32.Breakpoints.DataBreakpoints
{
  /// <summary>
  /// The session's data breakpoints as the runtime events see them. None is kept here, so a hit is none of ours and the
  /// debuggee runs on.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDataBreakpoints
  {
    /// <summary>No data breakpoint is armed here, so a new thread needs none.</summary>
    public void OnThreadCreated(ICorDebugThread thread)
    {
    }

    /// <summary>Objects may have moved: the watched addresses would be read again; with none set, nothing moves.</summary>
    public void OnAfterGarbageCollection()
    {
    }

    public void ProcessDataBreakpointTriggered(CorDataBreakpointEventArgs e) => e.Continue = true;
  }
}
