// The coverage status indicator: whether it shows, its state and tooltip, and where it navigates.
using JetBrains.DataFlow;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.ViewModel.Interface
{
  public interface ICoverageIndicatorViewModel
  {
    IProperty<bool> Enable { get; }

    IProperty<CoverageIndicatorState> State { get; }

    IProperty<RichText> Tooltip { get; }

    void NavigateToNextIssue();

    void NavigateToContinuousTestingSession();
  }
}
