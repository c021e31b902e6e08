// Stands in for the host platform's separator between the actions of a menu.
namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

public sealed class Separator : IAction
{
}
