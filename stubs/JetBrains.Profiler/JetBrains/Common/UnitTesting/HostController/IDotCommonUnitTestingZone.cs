// Stands in for the profiler libraries' zone of the profiled unit-test runs.
namespace JetBrains.Common.UnitTesting.HostController;

public interface IDotCommonUnitTestingZone
{
}
