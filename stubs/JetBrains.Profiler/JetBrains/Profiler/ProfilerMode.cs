// Stands in for the profiler engine's ways of measuring a process.
namespace JetBrains.Profiler;

public enum ProfilerMode
{
  Sampling
}
