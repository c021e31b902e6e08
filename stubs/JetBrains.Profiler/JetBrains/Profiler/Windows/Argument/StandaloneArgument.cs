// Stands in for the profiler engine's argument for starting a standalone application.
using JetBrains.Profiler.Configuration.Argument;

namespace JetBrains.Profiler.Windows.Argument;

public class StandaloneArgument : IArgument
{
}
