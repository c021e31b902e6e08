// Stands in for the coverage engine's summary of a document's coverage.
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter.Interface;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter;

public sealed class DocumentSummaryPresentation : IDocumentSummaryPresentation
{
  public DocumentSummaryPresentation(DocumentSummaryState state, bool outdated, bool hasUnitTestingInfo, RichText tooltipContent)
  {
    State = state;
    Outdated = outdated;
    HasUnitTestingInfo = hasUnitTestingInfo;
    TooltipContent = tooltipContent;
  }

  public DocumentSummaryState State { get; }

  public bool Outdated { get; }

  public bool HasUnitTestingInfo { get; }

  public RichText TooltipContent { get; }
}
