// The engine's side of debug time as the host plays it: reports when the debuggee was stopped and resumed.
using System;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.DebugTime.Models;

namespace Host.Debugger
{
  [DebuggerSessionComponent(typeof(HostDebuggerType))]
  public class HostStopIntervalsProvider : DebugIntervalsProvider
  {
    public override void Start(Lifetime lifetime)
    {
    }

    /// <summary>Stops reach the tracker on its own thread; a query waits this long for them.</summary>
    public override TimeSpan GetDelay() => TimeSpan.FromMilliseconds(200);

    /// <summary>The debuggee was stopped from <paramref name="start"/> to <paramref name="end"/> (timestamps).</summary>
    public void Stopped(long start, long end)
    {
      var id = new IntervalId(Guid.NewGuid(), DebugIntervalType.Stoppage);
      OpenInterval(new IntervalBorder(id, start));
      CloseInterval(new IntervalBorder(id, end));
    }
  }
}
