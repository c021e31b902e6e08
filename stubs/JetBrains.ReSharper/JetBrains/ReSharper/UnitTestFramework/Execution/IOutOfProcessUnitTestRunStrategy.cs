// Stands in for the IDE's strategy of running tests in a process of their own.
namespace JetBrains.ReSharper.UnitTestFramework.Execution;

public interface IOutOfProcessUnitTestRunStrategy : IRunStrategy
{
}
