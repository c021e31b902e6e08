// Stands in for the coverage engine's summary of a document's coverage.
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter.Interface;

public interface IDocumentSummaryPresentation
{
  DocumentSummaryState State { get; }

  bool Outdated { get; }

  bool HasUnitTestingInfo { get; }

  RichText TooltipContent { get; }
}
