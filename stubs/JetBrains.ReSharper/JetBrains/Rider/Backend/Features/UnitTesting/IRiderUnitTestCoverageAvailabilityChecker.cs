// Stands in for the IDE's check whether a test can run under coverage.
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

namespace JetBrains.Rider.Backend.Features.UnitTesting;

public interface IRiderUnitTestCoverageAvailabilityChecker
{
  HostProviderAvailability GetAvailability(IUnitTestElement element);
}
