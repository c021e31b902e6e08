// Stands in for the IDE's run of one test runner within a launch.
using JetBrains.ReSharper.UnitTestFramework.Execution;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public interface IUnitTestRun
{
  IUnitTestLaunch Launch { get; }

  IRuntimeDescriptor RuntimeDescriptor { get; }

  IRunStrategy RunStrategy { get; }
}
