/*
 * Shell component that gives fixed shortcut text to four dotTrace call tree and icicle actions. It
 * compares the action's id with ids looked up through IActionDefs, and returns null for any other
 * action.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.DotTrace.Features.Actions.CallTree;
using JetBrains.DotTrace.Features.Actions.Icicle;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.Providers;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class DotTraceActionsShortcutOverrideProvider : IActionShortcutOverrideProvider
  {
    private readonly IActionDefs myActionDefs;

    public DotTraceActionsShortcutOverrideProvider(IActionDefs actionDefs)
    {
      myActionDefs = actionDefs;
    }

    [System.ComponentModel.Localizable(false)]
    [CanBeNull]
    public string GetOverridenShortcut(IActionDefWithIdDescriptor action)
    {
      // The call tree and icicle back-navigation actions share Ctrl+Alt+Left, while only the call
      // tree has a forward override.
      if (action.ActionId == myActionDefs.GetActionId<CallTreeNavigateBackAction>()) return "Ctrl+Alt+Left";
      if (action.ActionId == myActionDefs.GetActionId<IcicleNavigateBackAction>()) return "Ctrl+Alt+Left";
      if (action.ActionId == myActionDefs.GetActionId<CallTreeNavigateForwardAction>()) return "Ctrl+Alt+Right";
      if (action.ActionId == myActionDefs.GetActionId<CallTreeDoubleClickAndEnterAction>()) return "F4";

      // Null means this provider has no shortcut override for the action.
      return null;
    }
  }
}
