// Stands in for the host platform's registry of user actions and their ids.
namespace JetBrains.Application.UI.ActionsRevised.Loader;

public interface IActionDefs
{
  string GetActionId<TAction>();
}
