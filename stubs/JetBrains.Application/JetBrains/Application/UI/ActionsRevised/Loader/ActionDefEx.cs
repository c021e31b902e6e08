// Stands in for the host platform's shortcut to an action's id.
namespace JetBrains.Application.UI.ActionsRevised.Loader;

public static class ActionDefEx
{
  public static string GetActionId<TAction>(IActionDefs actionDefs) => actionDefs.GetActionId<TAction>();
}
