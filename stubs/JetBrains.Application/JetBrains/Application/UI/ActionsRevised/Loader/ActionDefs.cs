// Stands in for the host platform's registry of user actions: an action's id is the one its attribute gives, else its class name.
using System.Reflection;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.Application.UI.ActionsRevised.Loader;

[ShellComponent]
public class ActionDefs : IActionDefs
{
  public string GetActionId<TAction>() => typeof(TAction).GetCustomAttribute<ActionAttribute>()?.ActionId ?? typeof(TAction).Name;
}
