/*
 * Defines the action that switches continuous testing on or off through the controller found on
 * the context's solution. Update hides the action when there is no controller, and otherwise
 * labels it Turn Off or Turn On from the current state. Execute repeats the lookup and toggles,
 * doing nothing without a controller.
 */
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using IExecutableAction = JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction;
using ActionPresentation = JetBrains.Application.UI.Actions.ActionPresentation;
using DelegateUpdate = JetBrains.Application.UI.Actions.DelegateUpdate;
using DelegateExecute = JetBrains.Application.UI.Actions.DelegateExecute;
using JetBrains.dotCover.Resources;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller;

namespace JetBrains.dotCover.EntryPoints.Common.ContinuousTesting.Actions
{
    [Action(typeof(Strings), "DotCoverToggleContinuousTestingActionText")]
    public class DotCoverToggleContinuousTestingAction : IExecutableAction, INeedMainThreadToUpdateAction
    {
        public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
        {
            var ctController = context.TryGetContinuousTestingController();
            if (ctController == null)
            {
                // Clearing the text along with hiding leaves no label from an earlier update.
                presentation.Text = string.Empty;
                presentation.Visible = false;
                return false;
            }

            presentation.Visible = true;
            // The label names the opposite of the current state, so enabled testing shows Turn
            // Off.
            presentation.Text = ctController.ContinuousTestingEnabled()
                ? Strings.ContinuousTestingTurnOff
                : Strings.ContinuousTestingTurnOn;
            return true;
        }

        public void Execute(IDataContext context, DelegateExecute nextExecute)
        {
            // The controller is looked up again rather than taken from Update, and a null
            // controller makes execution a no-op.
            var ctController = context.TryGetContinuousTestingController();
            if (ctController == null)
                return;
            ctController.ToggleContinuousTesting();
        }
    }
}
