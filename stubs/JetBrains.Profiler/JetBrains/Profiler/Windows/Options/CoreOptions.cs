// Stands in for the profiler engine's options of the profiling core.
using JetBrains.Profiler.Configuration.Options;

namespace JetBrains.Profiler.Windows.Options;

public class CoreOptions : ICoreOptions
{
}
