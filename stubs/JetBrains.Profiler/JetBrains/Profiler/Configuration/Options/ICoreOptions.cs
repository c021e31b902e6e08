// Stands in for the profiler engine's options of the profiling core.

namespace JetBrains.Profiler.Configuration.Options;

public interface ICoreOptions
{
}
