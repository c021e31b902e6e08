// Stands in for the profiler libraries' group of filters of which one is chosen.
namespace JetBrains.DotTrace.DataStructures.Filters;

public class FilterRadioGroup
{
}
