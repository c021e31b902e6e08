// Stands in for the profiler engine's modes of collecting memory allocations.

namespace JetBrains.Profiler.Windows.Info;

public enum Collect
{
  Always,
  Sampling,
  Off
}
