/*
 * Supplies a shortcut override to the shell's action system. The navigate-to-method action gets
 * F4, and every other action gets null.
 */
using System.ComponentModel;
using DPA.Core.Actions;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.Providers;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class DpaActionsShortcutOverrideProvider : IActionShortcutOverrideProvider
  {
    private IActionDefs myActionDefs;

    public DpaActionsShortcutOverrideProvider(IActionDefs actionDefs)
    {
      myActionDefs = actionDefs;
    }

    [Localizable(false)]
    public string GetOverridenShortcut(IActionDefWithIdDescriptor action)
    {
      // The navigate-to-method id is resolved from the action definitions on every call and then
      // compared with the id of the action being asked about.
      if (action.ActionId == ActionDefEx.GetActionId<NavigateToMethodAction>(myActionDefs))
        return "F4";
      return null;
    }
  }
}
