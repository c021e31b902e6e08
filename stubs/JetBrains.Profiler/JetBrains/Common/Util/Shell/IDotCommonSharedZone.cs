// Stands in for the profiler libraries' zone shared by all the profiler and coverage products.

namespace JetBrains.Common.Util.Shell;

public interface IDotCommonSharedZone
{
}
