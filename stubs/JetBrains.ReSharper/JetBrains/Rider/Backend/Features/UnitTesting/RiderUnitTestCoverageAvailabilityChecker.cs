// Stands in for the IDE's check whether a test can run under coverage: every test can here.
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

namespace JetBrains.Rider.Backend.Features.UnitTesting;

[SolutionComponent]
public class RiderUnitTestCoverageAvailabilityChecker : IRiderUnitTestCoverageAvailabilityChecker
{
  public HostProviderAvailability GetAvailability(IUnitTestElement element) => HostProviderAvailability.Available;
}
