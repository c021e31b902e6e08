// Stands in for the IDE's group of run-the-solution's-tests actions.

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public class UnitTestRunSolutionActionsActionGroup
{
}
