// Stands in for the profiler engine libraries' zone.
namespace JetBrains.Profiler.Zones;

public interface IProfilerZone
{
}
