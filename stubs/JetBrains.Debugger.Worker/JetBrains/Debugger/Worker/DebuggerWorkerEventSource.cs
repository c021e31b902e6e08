// Stand-in for the debugger worker's event source: writes the debuggee's break and continue moments as events.
using System;
using System.Diagnostics.Tracing;

namespace JetBrains.Debugger.Worker
{
  [EventSource(Name = "JetBrains-DebuggerWorker")]
  public sealed class DebuggerWorkerEventSource : EventSource
  {
    public static readonly DebuggerWorkerEventSource Instance = new DebuggerWorkerEventSource();

    [Event(1)]
    public void DebuggerBreak(uint pid, ulong ticks) => Write(1, pid, ticks);

    [Event(2)]
    public void DebuggerContinue(uint pid, ulong ticks) => Write(2, pid, ticks);

    [NonEvent]
    private unsafe void Write(int eventId, uint pid, ulong ticks)
    {
      var data = stackalloc EventData[2];
      data[0] = new EventData { DataPointer = (IntPtr)(&pid), Size = sizeof(uint) };
      data[1] = new EventData { DataPointer = (IntPtr)(&ticks), Size = sizeof(ulong) };
      WriteEventCore(eventId, 2, data);
    }
  }
}
