// Stands in for the IDE's results of tests in sessions.
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Execution;

public interface IUnitTestResultManager
{
  UnitTestResult GetResult(IUnitTestElement element, IUnitTestSession session);
}
