// Stands in for the IDE's group of run-from-context test actions.

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public class UnitTestRunFromContextActionGroup
{
}
