// Stands in for the profiler engine's kinds of time meter.

namespace JetBrains.Profiler.Windows;

public enum MeterKind
{
  // 1, so that an unset meter kind stays apart from Full.
  Full = 1
}
