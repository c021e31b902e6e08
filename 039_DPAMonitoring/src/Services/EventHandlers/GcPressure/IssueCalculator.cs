/*
 * Turns PressureCalculator results into start and stop callbacks and tracks issues that have begun
 * but not yet ended. Calculate passes the detector the time elapsed since the start time and keys
 * each issue by its start offset. Dispose stops any issues still open.
 */
namespace DPA.Monitoring.Services.EventHandlers.GcPressure;

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections;
using JetBrains.Common.Util.Analysis;

public class IssueCalculator<T> : IDisposable
{
  private readonly PressureCalculator myGcCalculator;
  /// <summary>
  /// Open issues, keyed by their start offset from myStartTime, together with the start callback's
  /// data that the later stop call needs.
  /// </summary>
  private readonly Dictionary<TimeSpan, (PressureCalculatorOutput output, T data)> myRunningIssues;
  private bool myDisposed;
  private DateTime myStartTime;
  private readonly Func<DateTime> myNow;
  private readonly Func<DateTime, T> myStartIssue;
  private readonly Action<T, DateTime> myStopIssue;

  public IssueCalculator(TimeSpan issueTimeThreshold, DateTime startTime, Func<DateTime> now, Func<DateTime, T> startIssue,
    Action<T, DateTime> stopIssue)
  {
    myStartTime = startTime;
    myNow = now;
    myStartIssue = startIssue;
    myStopIssue = stopIssue;
    myGcCalculator = new PressureCalculator(0.3, issueTimeThreshold);
    myRunningIssues = new Dictionary<TimeSpan, (PressureCalculatorOutput output, T data)>();
  }

  public void Calculate(IReadOnlyCollection<PressureCalculatorInput> input)
  {
    if (myDisposed)
    {
      return;
    }

    var gcPressures = myGcCalculator.TryDetectIssues(input, false, myNow() - myStartTime).ToArray();
    foreach (var gcPressure in gcPressures)
    {
      if (!gcPressure.Finished.HasValue)
      {
        // An unfinished issue that is reported again on later calls is started only once.
        if (!myRunningIssues.TryGetValue(gcPressure.Started, out _))
        {
          myRunningIssues[gcPressure.Started] = (gcPressure, myStartIssue(myStartTime + gcPressure.Started));
        }
      }
      else
      {
        if (myRunningIssues.Remove(gcPressure.Started, out var issue))
        {
          myStopIssue(issue.data, myStartTime + gcPressure.Finished.Value);
        }
        else
        {
          // A finished issue that was never seen open is started and stopped at once, so it is
          // still recorded.
          var data = myStartIssue(myStartTime + gcPressure.Started);
          myStopIssue(data, myStartTime + gcPressure.Finished.Value);
        }
      }
    }
  }

  public void Dispose()
  {
    // The flag is set first so that later Calculate calls do nothing. Any open issues are then
    // stopped at the current time.
    myDisposed = true;
    foreach (var runningIssue in myRunningIssues.Values)
    {
      myStopIssue(runningIssue.data, myNow());
    }

    myRunningIssues.Clear();
  }
}
