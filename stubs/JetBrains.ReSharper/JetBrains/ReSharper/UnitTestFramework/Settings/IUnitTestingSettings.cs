// Stands in for the IDE's unit-testing settings a run host may change for its launch.
using JetBrains.DataFlow;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.ReSharper.UnitTestFramework.Settings;

public interface IUnitTestingSettings
{
  IProperty<int> MaxParallelRunsInLaunch { get; }

  UnitTestLaunchSettings.TestRunnerSettings TestRunner { get; }
}
