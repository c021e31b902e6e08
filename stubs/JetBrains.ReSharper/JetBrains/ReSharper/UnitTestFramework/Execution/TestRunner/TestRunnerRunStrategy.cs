// Stands in for the IDE's strategy of running tests in a test runner process.
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.TestRunner;

public class TestRunnerRunStrategy : IOutOfProcessUnitTestRunStrategy
{
  public bool Cancelled { get; private set; }

  public void Cancel(IUnitTestRun run) => Cancelled = true;

  public void Abort(IUnitTestRun run) => Cancelled = true;
}
