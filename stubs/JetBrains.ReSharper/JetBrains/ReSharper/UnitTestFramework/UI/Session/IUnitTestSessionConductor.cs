// Stands in for the IDE's unit test sessions in the tool window.

namespace JetBrains.ReSharper.UnitTestFramework.UI.Session;

public interface IUnitTestSessionConductor
{
}
