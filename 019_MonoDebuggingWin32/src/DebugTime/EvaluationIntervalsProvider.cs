/*
 * Records each expression evaluation as a debug-time interval. An interval opens when an entry
 * appears in the session's evaluation collection and closes when that entry's lifetime ends.
 */
using System.Diagnostics;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.DebugTime.IntervalProviders;
using Mono.Debugging.DebugTime.Models;

namespace Mono.Debugging.Win32.DebugTime;

[DebuggerSessionComponent(typeof (CorDebuggerType))]
public class EvaluationIntervalsProvider([NotNull] CorDebuggerSession debuggerSession) : DebugIntervalsProvider {
  private readonly CorDebuggerSession myDebuggerSession = debuggerSession;

  public override void Start(Lifetime lifetime) {
    myDebuggerSession.EvaluationInfos.View(lifetime, (evaluationLifetime, _, _) => {
      // Stopwatch ticks are used both when opening and when closing, so both borders of an
      // interval share one clock.
      var timestamp = Stopwatch.GetTimestamp();

      // Each evaluation gets a fresh Guid, so overlapping or nested evaluations keep separate
      // intervals.
      var id = new IntervalId(Guid.NewGuid(), DebugIntervalType.Evaluation);
      OpenInterval(new IntervalBorder(id, timestamp));

      // The closing border is taken when the evaluation's lifetime terminates, so the interval
      // spans the whole evaluation.
      evaluationLifetime.OnTermination(() => {
        long timestamp = Stopwatch.GetTimestamp();
        CloseInterval(new IntervalBorder(id, timestamp));
      });
    });
  }
}
