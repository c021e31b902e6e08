// Stands in for the profiler libraries' options of a profiling run's results: which processes' snapshots open by themselves.
namespace JetBrains.ProfilingInstance;

public class ProfileInstanceOptions
{
  public bool OpenAnyProcess { get; private set; }

  public void AutoOpenAnyProcess() => OpenAnyProcess = true;
}
