// Stands in for the profiler libraries' pressure analysis input: one GC interval as offsets from the timeline start.
using System;

namespace JetBrains.Common.Util.Analysis
{
  public readonly record struct PressureCalculatorInput(TimeSpan Started, TimeSpan Finished);
}
