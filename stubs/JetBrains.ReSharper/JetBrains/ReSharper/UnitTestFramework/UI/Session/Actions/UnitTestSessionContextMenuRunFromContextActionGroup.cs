// Stands in for the IDE's run-from-context group in the unit test session's context menu.
namespace JetBrains.ReSharper.UnitTestFramework.UI.Session.Actions;

public class UnitTestSessionContextMenuRunFromContextActionGroup
{
}
