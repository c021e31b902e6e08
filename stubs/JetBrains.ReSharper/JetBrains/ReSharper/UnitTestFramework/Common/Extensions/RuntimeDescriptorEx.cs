// Stands in for the IDE's translation of a test run's runtime into a process runtime request.
using JetBrains.Application.Processes;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Execution.TestRunner;

namespace JetBrains.ReSharper.UnitTestFramework.Common.Extensions;

public static class RuntimeDescriptorEx
{
  public static JetProcessRuntimeRequest ToJetProcessRuntimeRequest(this IRuntimeDescriptor descriptor, IUnitTestLaunch launch) =>
    new((descriptor as TestRunnerRuntimeDescriptor)?.TargetFrameworkId);
}
