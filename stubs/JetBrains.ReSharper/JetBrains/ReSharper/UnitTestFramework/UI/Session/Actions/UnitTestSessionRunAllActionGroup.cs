// Stands in for the IDE's group of run-all actions of a test session.

namespace JetBrains.ReSharper.UnitTestFramework.UI.Session.Actions;

public class UnitTestSessionRunAllActionGroup
{
}
