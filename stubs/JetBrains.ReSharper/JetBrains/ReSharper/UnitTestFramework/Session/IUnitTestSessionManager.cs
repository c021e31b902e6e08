// Stands in for the IDE's manager of unit test sessions.

namespace JetBrains.ReSharper.UnitTestFramework.Session;

public interface IUnitTestSessionManager
{
}
