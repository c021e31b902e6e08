// Stands in for the profiler engine's settings of one kind of profiling (performance, timeline, memory).

namespace JetBrains.Profiler.Configuration.Info;

public interface IInfo
{
}
