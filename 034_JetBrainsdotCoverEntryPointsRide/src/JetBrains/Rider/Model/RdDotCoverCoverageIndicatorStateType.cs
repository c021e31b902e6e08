// The state the frontend's coverage indicator shows.
namespace JetBrains.Rider.Model
{
  public enum RdDotCoverCoverageIndicatorStateType
  {
    NoData,
    InProgress,
    Covered,
    PartiallyCovered,
    NotCovered,
    Error
  }
}
