// Stands in for the profiler engine's parameters for profiling on this machine.
using JetBrains.Profiler.Configuration;

namespace JetBrains.Profiler.Windows.HostParameters;

public class LocalHostParameters : IHostParameters
{
}
