// Stands in for the profiler engine's ways of measuring performance.

namespace JetBrains.Profiler.Windows;

public enum MeasureType
{
  Sampling,
  Tracing,
  BytecodeInstrumentation
}
