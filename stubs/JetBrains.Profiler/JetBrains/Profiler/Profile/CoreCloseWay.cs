// Stands in for the profiler engine's ways to end the profiling of a process.
namespace JetBrains.Profiler.Profile;

public enum CoreCloseWay
{
  DROP,
  DETACH
}
