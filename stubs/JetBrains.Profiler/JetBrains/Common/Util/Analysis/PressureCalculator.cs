// Stands in for the profiler libraries' pressure analysis: a period where GC takes at least the given share of the last threshold's time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Common.Util.Analysis
{
  public class PressureCalculator
  {
    private readonly double myRatio;
    private readonly TimeSpan myWindow;
    private readonly List<PressureCalculatorInput> myIntervals = new List<PressureCalculatorInput>();
    private TimeSpan? myRunningStart;

    public PressureCalculator(double ratio, TimeSpan window)
    {
      myRatio = ratio;
      myWindow = window;
    }

    public IEnumerable<PressureCalculatorOutput> TryDetectIssues(IReadOnlyCollection<PressureCalculatorInput> input, bool finish, TimeSpan now)
    {
      myIntervals.AddRange(input);
      var from = now - myWindow;
      var lastEnd = myIntervals.Count > 0 ? myIntervals.Max(x => x.Finished) : now;
      myIntervals.RemoveAll(x => x.Finished < from);
      var inGc = myIntervals.Sum(x => (Min(x.Finished, now) - Max(x.Started, from)).Ticks);
      var pressure = inGc >= myRatio * myWindow.Ticks;
      if (pressure && !finish)
      {
        myRunningStart ??= myIntervals.Min(x => x.Started);
        yield return new PressureCalculatorOutput(myRunningStart.Value, null);
      }
      else if (myRunningStart is { } started)
      {
        myRunningStart = null;
        yield return new PressureCalculatorOutput(started, lastEnd);
      }
    }

    private static TimeSpan Min(TimeSpan a, TimeSpan b) => a < b ? a : b;
    private static TimeSpan Max(TimeSpan a, TimeSpan b) => a > b ? a : b;
  }
}
