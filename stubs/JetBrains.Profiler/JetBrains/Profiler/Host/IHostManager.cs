// Stands in for the profiler engine's manager of profiling hosts (the local machine or a remote agent).
namespace JetBrains.Profiler.Host;

public interface IHostManager
{
}
