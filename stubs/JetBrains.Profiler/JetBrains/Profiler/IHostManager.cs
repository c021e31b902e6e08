// Stands in for the profiler engine's registry of the hosts (this machine, remote agents) that configurations name.

namespace JetBrains.Profiler;

public interface IHostManager
{
}
