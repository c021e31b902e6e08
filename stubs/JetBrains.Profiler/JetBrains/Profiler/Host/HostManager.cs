// Stands in for the profiler engine's manager of profiling hosts: only the local machine.
using JetBrains.Application;

namespace JetBrains.Profiler.Host;

[ShellComponent]
public class HostManager : IHostManager
{
}
