// Stands in for the profiler engine's description of a second profiler chained behind the core.
namespace JetBrains.Profiler.Windows.Options;

public class ChainCoreInfo
{
}
