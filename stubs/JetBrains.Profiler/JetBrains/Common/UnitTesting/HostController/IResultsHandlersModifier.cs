// Stands in for the profiler engine's hook that changes how the results of a profiled test run are handled.
namespace JetBrains.Common.UnitTesting.HostController;

public interface IResultsHandlersModifier
{
}
