using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32.Breakpoints.DataBreakpoints
{
  /// <summary>
  /// The session's data breakpoints as the runtime events see them: the threads they must be armed on, and the hits.
  /// No data breakpoint can be set yet (CorDataBreakpoint is still out of the build), so a hit is none of ours and the
  /// debuggee runs on.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDataBreakpoints
  {
    private readonly List<ICorDebugThread> myThreads = new List<ICorDebugThread>();

    /// <summary>A data breakpoint set later is armed on every thread known here.</summary>
    public void OnThreadCreated(ICorDebugThread thread)
    {
      lock (myThreads)
        myThreads.Add(thread);
    }

    /// <summary>Objects may have moved: the watched addresses would be read again; with none set, nothing moves.</summary>
    public void OnAfterGarbageCollection()
    {
    }

    public void ProcessDataBreakpointTriggered(CorDataBreakpointEventArgs e) => e.Continue = true;
  }
}
