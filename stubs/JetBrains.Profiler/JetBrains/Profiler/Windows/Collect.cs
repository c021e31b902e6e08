// Stands in for the profiler engine's modes of collecting memory allocations.

namespace JetBrains.Profiler.Windows;

public enum Collect
{
  Always,
  Sampling,
  Off
}
