// Stands in for the IDE's action running all tests of a session through a run host: the session tree's run.
using JetBrains.ReSharper.UnitTestFramework.Actions;

namespace JetBrains.ReSharper.UnitTestFramework.UI.Session.Actions;

public abstract class UnitTestSessionRunAllActionBase : UnitTestRunTreeActionBase
{
}
