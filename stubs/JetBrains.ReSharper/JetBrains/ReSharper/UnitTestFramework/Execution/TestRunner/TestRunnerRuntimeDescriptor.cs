// Stands in for the IDE's runtime of a test runner process: its target framework.
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.TestRunner;

public sealed class TestRunnerRuntimeDescriptor : IRuntimeDescriptor
{
  public TestRunnerRuntimeDescriptor(TargetFrameworkId targetFrameworkId) => TargetFrameworkId = targetFrameworkId;

  public TargetFrameworkId TargetFrameworkId { get; }
}
