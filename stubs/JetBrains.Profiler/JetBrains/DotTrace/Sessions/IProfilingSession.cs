// Stands in for the profiler libraries' data of a profiling session.
using JetBrains.Profiler.Configuration;

namespace JetBrains.DotTrace.Sessions;

public interface IProfilingSession
{
  ProfileConfiguration Configuration { get; }
}
