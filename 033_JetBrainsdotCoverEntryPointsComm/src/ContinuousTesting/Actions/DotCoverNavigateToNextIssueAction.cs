/*
 * Defines an action that moves to the next coverage issue through the coverage indicator view
 * model found on the context's solution. Update allows the action only when the indicator is
 * enabled and its state is CoveredWithWarnings. Execute looks the view model up again and calls
 * NavigateToNextIssue, doing nothing if none is found.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using IExecutableAction = JetBrains.Application.UI.ActionsRevised.Menu.IExecutableAction;
using ActionPresentation = JetBrains.Application.UI.Actions.ActionPresentation;
using DelegateUpdate = JetBrains.Application.UI.Actions.DelegateUpdate;
using DelegateExecute = JetBrains.Application.UI.Actions.DelegateExecute;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.ViewModel.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.SolutionCoverage;
using JetBrains.dotCover.Resources;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Common.ContinuousTesting.Actions
{
    [Action(typeof(Strings), "DotCoverNavigateToNextIssueActionText")]
    public class DotCoverNavigateToNextIssueAction : IExecutableAction, INeedMainThreadToUpdateAction
    {
        public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
        {
            var viewModel = TryGetCoverageIndicatorViewModel(context);
            // Without a solution or an indicator view model, the action is unavailable.
            if (viewModel == null)
                return false;

            var enabled = viewModel.Enable.GetValue();
            // Any other indicator state rules out navigation even when Enable is true.
            var canNavigate = viewModel.State.GetValue() == CoverageIndicatorState.CoveredWithWarnings;

            return enabled && canNavigate;
        }

        public void Execute(IDataContext context, DelegateExecute nextExecute)
        {
            // The view model is looked up afresh on each call, and a null one makes this a no-op.
            TryGetCoverageIndicatorViewModel(context)?.NavigateToNextIssue();
        }

        [CanBeNull]
        public static ICoverageIndicatorViewModel TryGetCoverageIndicatorViewModel(IDataContext context)
        {
            var solution = context.TryGetSolution();
            return solution?.TryGetComponent<ICoverageIndicatorViewModel>();
        }
    }
}
