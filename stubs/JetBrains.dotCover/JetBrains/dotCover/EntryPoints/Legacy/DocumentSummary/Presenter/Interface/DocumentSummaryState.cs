// Stands in for the coverage engine's coverage state of a document.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter.Interface;

public enum DocumentSummaryState
{
  NotExecuted,
  NotCovered,
  PartiallyCovered,
  FullyCovered,
  NotLoaded
}
