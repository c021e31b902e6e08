// Stands in for the profiler engine's hook for a viewer that follows a profiling run from its start.
using JetBrains.Lifetimes;
using JetBrains.Profiler.Profile;

namespace JetBrains.ProfilingInstance;

public interface ICustomProfilingViewer
{
  void BeforeProfilingStarted(Lifetime profilerLifetime, IHostProfileSubscription hostProfileSubscription);
}
