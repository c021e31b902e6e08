// The state the coverage status indicator shows.
namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.ViewModel.Interface
{
  public enum CoverageIndicatorState
  {
    NoData,
    InProgress,
    CompletelyCovered,
    Covered,
    CoveredWithWarnings,
    Error
  }
}
