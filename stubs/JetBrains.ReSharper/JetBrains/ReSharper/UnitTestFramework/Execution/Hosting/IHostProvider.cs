// Stands in for the IDE's host of test runs (run, debug, cover, ...).
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public interface IHostProvider : IHostProviderDescriptor
{
  HostProviderAvailability GetAvailability();

  HostProviderAvailability GetAvailability(IUnitTestElement element);

  bool SuppressBuild();

  ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch);
}
