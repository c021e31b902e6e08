// Stand-in for the debugger worker's event source: writes the debuggee's break and continue moments as events.
using System.Diagnostics.Tracing;

namespace JetBrains.Debugger.Worker
{
  [EventSource(Name = "JetBrains-DebuggerWorker")]
  public sealed class DebuggerWorkerEventSource : EventSource
  {
    public static readonly DebuggerWorkerEventSource Instance = new DebuggerWorkerEventSource();

    [Event(1)]
    public void DebuggerBreak(uint pid, ulong ticks) => WriteEvent(1, (long)pid, (long)ticks);

    [Event(2)]
    public void DebuggerContinue(uint pid, ulong ticks) => WriteEvent(2, (long)pid, (long)ticks);
  }
}
