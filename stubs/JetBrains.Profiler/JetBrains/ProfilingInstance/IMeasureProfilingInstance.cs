// Stands in for the profiler engine's running profiling instance: the profiled processes and their measuring cores.
namespace JetBrains.ProfilingInstance;

public interface IMeasureProfilingInstance
{
  // Ends every profiled process of the instance.
  void KillAllCores();

  // The profiled processes as the engine started them.
  System.Collections.Generic.IReadOnlyList<System.Diagnostics.Process> Processes { get; }
}
