/*
 * Action transformer that puts the same fixed shortcut text on the four dotTrace navigation and
 * double-click actions when action descriptions are built, and leaves every other action to the
 * base transformation.
 */
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.DotTrace.Features.Actions.CallTree;
using JetBrains.DotTrace.Features.Actions.Icicle;
using JetBrains.IDE.UI;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  public class DotTraceTransformer : ActionModelOverridingTransformer
  {
    private readonly IActionDefs myActionDefs;

    public DotTraceTransformer(IconHostBase iconHost, IActionDefs actionDefs) : base(iconHost)
    {
      myActionDefs = actionDefs;
    }

    protected override ActionDescriptionModel TransformAction(IActionDefWithId actionWithId) {
      var actionId = actionWithId.ActionId;
      // Each action id is looked up through IActionDefs on every call, and the ids are compared in
      // order.
      if (actionId == myActionDefs.GetActionId<CallTreeNavigateBackAction>() || 
          actionId == myActionDefs.GetActionId<IcicleNavigateBackAction>())
        return base.Override(actionWithId, shortcutText: "Ctrl+Alt+Left");
      if (actionId == myActionDefs.GetActionId<CallTreeNavigateForwardAction>())
        return base.Override(actionWithId, shortcutText: "Ctrl+Alt+Right");
      if (actionId == myActionDefs.GetActionId<CallTreeDoubleClickAndEnterAction>())
        return base.Override(actionWithId, shortcutText: "F4");

      // Actions that match none of the ids are left to the base class unchanged.
      return base.TransformAction(actionWithId);
    }
  }
}
