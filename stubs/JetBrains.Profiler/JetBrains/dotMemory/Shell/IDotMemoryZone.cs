// Stands in for the memory profiler libraries' zone.

namespace JetBrains.dotMemory.Shell;

public interface IDotMemoryZone
{
}
