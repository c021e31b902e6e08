// Stands in for the profiler libraries' pressure analysis output: a detected pressure period, Finished null while it lasts.
using System;

namespace JetBrains.Common.Util.Analysis
{
  public readonly record struct PressureCalculatorOutput(TimeSpan Started, TimeSpan? Finished);
}
