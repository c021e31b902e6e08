// Stands in for the IDE's context menu group of unit testing.

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public class UnitTestContextMenuActionGroup
{
}
