// Stands in for the IDE's settings of one test launch (test runner, shadow copy, hang detection).
using JetBrains.DataFlow;
using JetBrains.ReSharper.UnitTestFramework.Settings;
using JetBrains.ReSharper.UnitTestFramework.Execution;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

/// <summary>
/// These settings are fixed defaults held in the object, while the IDE takes a launch's settings
/// from the user's stored unit testing settings.
/// </summary>
public sealed class UnitTestLaunchSettings : IUnitTestingSettings
{
  public IProperty<int> MaxParallelRunsInLaunch { get; } = new Property<int>("MaxParallelRunsInLaunch", 4);

  public TestRunnerSettings TestRunner { get; } = new();

  public sealed class TestRunnerSettings
  {
    public IProperty<bool> SynchronousEvents { get; } = new Property<bool>("SynchronousEvents", false);

    public IProperty<bool> DisableParallelization { get; } = new Property<bool>("DisableParallelization", false);

    public HangingTestRunnerSettings HangingTestRunner { get; } = new();

    public ShadowCopySettings ShadowCopy { get; } = new();
  }

  public sealed class HangingTestRunnerSettings
  {
    public IProperty<int> ExitTimeout { get; } = new Property<int>("ExitTimeout", 30);
  }

  public sealed class ShadowCopySettings
  {
    public IProperty<ShadowCopyOption> Mode { get; } = new Property<ShadowCopyOption>("Mode", ShadowCopyOption.Off);

    public IProperty<string> FileMask { get; } = new Property<string>("FileMask", "*.dll");

    public IProperty<bool> IsRecursive { get; } = new Property<bool>("IsRecursive", true);
  }
}
