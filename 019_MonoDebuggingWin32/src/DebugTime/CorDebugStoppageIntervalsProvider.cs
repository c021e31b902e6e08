/*
 * Tracks the periods the debuggee spends stopped as debug-time intervals, driven by the
 * process-state changes published by the threads manager.
 */
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.DebugTime.Models;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.DebugTime;

[DebuggerSessionComponent(typeof (CorDebuggerType))]
public class CorDebugStoppageIntervalsProvider([NotNull] CorThreadsManager threadsManager) : DebugIntervalsProvider {
  private CorThreadsManager myThreadsManager = threadsManager;

  public override void Start(Lifetime lifetime) {
    myThreadsManager.ProcessState.Advise(lifetime, processState => {
      // All stoppage intervals share one id built from Guid.Empty, so a stop opens it and the next
      // running state closes that same id, using the timestamp carried by the state.
      var id = new IntervalId(Guid.Empty, DebugIntervalType.Stoppage);

      if (processState.IsRunning)
        CloseInterval(new IntervalBorder(id, processState.Timestamp));
      else
        OpenInterval(new IntervalBorder(id, processState.Timestamp));
    });
  }
}
