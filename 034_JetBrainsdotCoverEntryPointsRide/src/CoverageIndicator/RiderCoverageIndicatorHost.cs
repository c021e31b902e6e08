/*
 * Wires the coverage status-bar indicator in the Rider protocol model to the coverage indicator
 * view model for the solution lifetime. Click and Engaged signals from the model trigger
 * navigation to the continuous testing session and a usage statistic. A free-threaded binder then
 * flows visibility from the model into the view model, and tooltip and state from the view model
 * into the model, converting each to its protocol type.
 */
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.dotCover.Model.Interface.Settings;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.ViewModel.Interface;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Rider.Backend.Features;
using JetBrains.ProjectModel;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Annotations;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.Threading;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.CoverageIndicator
{
  [SolutionComponent(InstantiationEx.LegacyDemandAnyThreadSafe)]
  public class RiderCoverageIndicatorHost
  {
    public RiderCoverageIndicatorHost(Lifetime lifetime, [NotNull] SolutionModel solutionModel, [NotNull] ICoverageIndicatorViewModel viewModel, [NotNull] IShellLocks shellLocks, [NotNull] IDotCoverStatistics statistics)
    {
      var model = solutionModel.GetCurrentSolution().GetDotCoverModel().StatusBarIndicatorHost;
      model.Click.Advise(lifetime, _ => viewModel.NavigateToContinuousTestingSession());
      model.Engaged.Advise(lifetime, _ => statistics.DotCoverEngaged(StatsFeature.UnitTests));

      var binder = new RdFreeThreadedBinder(lifetime, shellLocks, "RiderCoverageIndicatorHost");
      binder.FlowInto(model.Visible, viewModel.Enable);
      binder.FlowInto(viewModel.Tooltip, model.IndicatorTooltip, "Tooltip", tooltip => tooltip.ToModelRichTextBlock());
      // The state names do not line up one to one: CompletelyCovered becomes Covered, Covered
      // becomes PartiallyCovered and CoveredWithWarnings becomes NotCovered.
      binder.FlowInto(viewModel.State, model.IndicatorState, "State", state => {
        switch (state) {
          case CoverageIndicatorState.NoData:
            return RdDotCoverCoverageIndicatorStateType.NoData;
          case CoverageIndicatorState.CompletelyCovered:
            return RdDotCoverCoverageIndicatorStateType.Covered;
          case CoverageIndicatorState.Covered:
            return RdDotCoverCoverageIndicatorStateType.PartiallyCovered;
          case CoverageIndicatorState.InProgress:
            return RdDotCoverCoverageIndicatorStateType.InProgress;
          case CoverageIndicatorState.CoveredWithWarnings:
            return RdDotCoverCoverageIndicatorStateType.NotCovered;
          case CoverageIndicatorState.Error:
            return RdDotCoverCoverageIndicatorStateType.Error;
          // A state with no case here throws ArgumentOutOfRangeException when it flows, so a new
          // enum value needs its own mapping.
          default:
            throw new System.ArgumentOutOfRangeException(nameof(state), state, null);
        }
      });
    }
  }
}
