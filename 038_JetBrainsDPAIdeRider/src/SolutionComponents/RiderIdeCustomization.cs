/*
 * Rider-specific DPA customization of the IDE. It reports that the host is Rider and that the ETW
 * install action is available. It also supplies an action transformer that shows F4 as the
 * shortcut text for the navigate-to-method action and leaves every other action to the base
 * transform.
 */
using DPA.Core.Actions;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.IDE.UI;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderIdeCustomization : IdeCustomization
  {
    private readonly RiderActionModelTransformer myActionTransformer;

    public RiderIdeCustomization(IconHostBase iconHost, IActionDefs actionDefs)
    {
      myActionTransformer = new RiderActionModelTransformer(iconHost, actionDefs);
    }

    public override ActionModelTransformer GetActionTransformer() => myActionTransformer;
    public override bool IsInstallETWActionAvailable() => true;
    public override bool IsRider() => true;

    private class RiderActionModelTransformer : ActionModelOverridingTransformer
    {
      private IActionDefs myActionDefs;
      public RiderActionModelTransformer(IconHostBase iconHost, IActionDefs actionDefs) : base(iconHost)
      {
        myActionDefs = actionDefs;
      }

      /// <summary>
      /// The action id is resolved from the action definitions on each call. Only the one matching
      /// action gets its shortcut text overridden, which matches the F4 override given to the
      /// shell's shortcut provider.
      /// </summary>
      protected override ActionDescriptionModel TransformAction(IActionDefWithId actionWithId)
      {
        if (actionWithId.ActionId == ActionDefEx.GetActionId<NavigateToMethodAction>(myActionDefs))
          return Override(actionWithId, shortcutText: "F4");
        return base.TransformAction(actionWithId);
      }
    }
  }
}
