// Stands in for the profiler engine's description of the machine the profiled process runs on.

namespace JetBrains.Profiler.Configuration;

public interface IHostParameters
{
}
