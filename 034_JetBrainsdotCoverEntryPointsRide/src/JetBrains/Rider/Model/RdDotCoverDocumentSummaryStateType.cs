// The coverage state of a document as its summary indicator shows it.
namespace JetBrains.Rider.Model
{
  public enum RdDotCoverDocumentSummaryStateType
  {
    NotExecuted,
    NotCovered,
    PartiallyCovered,
    Covered,
    NotLoaded,
    FailureLineByLineCoverage,
    SuccessLineByLineCoverage
  }
}
