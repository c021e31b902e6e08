// Stands in for the IDE's availability of a test run host.

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public enum HostProviderAvailability
{
  Available,
  Hidden,
  NotAvailable
}
