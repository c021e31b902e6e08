// Stands in for the profiler engine's profiling host: the machine whose processes are profiled.
namespace JetBrains.Profiler.Host;

public interface IHost
{
  PackageInfo[] GetMetroPackages(bool includeFrameworks);
}
