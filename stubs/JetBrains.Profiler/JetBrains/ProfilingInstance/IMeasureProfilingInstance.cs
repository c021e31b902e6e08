// Stands in for the profiler engine's running profiling instance: the profiled processes and their measuring cores.
namespace JetBrains.ProfilingInstance;

public interface IMeasureProfilingInstance
{
  // Ends every profiled process of the instance.
  void KillAllCores();
}
