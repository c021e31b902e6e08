// Stands in for the profiler libraries' zone of the performance profiler.
namespace JetBrains.DotTrace.DataStructures.Zones;

public interface IDotTraceZone
{
}
