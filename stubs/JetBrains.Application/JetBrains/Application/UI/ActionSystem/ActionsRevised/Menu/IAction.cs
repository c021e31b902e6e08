// Stands in for the host platform's mark of an action or action group class.
namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

public interface IAction
{
}
