// Stands in for the IDE's wait for unit testing to be ready.

namespace JetBrains.ReSharper.UnitTestFramework.Initialization;

public interface IUnitTestingInitializationAwaiter
{
}
