// Stands in for the IDE's way of running tests: in a test runner process or otherwise.
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.ReSharper.UnitTestFramework.Execution;

public interface IRunStrategy
{
  void Cancel(IUnitTestRun run);

  void Abort(IUnitTestRun run);
}
