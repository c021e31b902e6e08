// Stands in for the coverage engine's coverage of an open document: the summary, the uncovered statement lines and the tests of the covered ones.
using System.Collections.Generic;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.TextControl;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary;

public sealed class DocumentSummaryContext
{
  public DocumentSummaryContext(ITextControl textControl, DocumentSummaryPresentation presentation, IReadOnlyList<int> uncoveredLines,
    IReadOnlyCollection<IUnitTestsCoverageDetails> coverageDetails)
  {
    TextControl = textControl;
    Presentation = presentation;
    UncoveredLines = uncoveredLines;
    CoverageDetails = coverageDetails;
  }

  public ITextControl TextControl { get; }

  public DocumentSummaryPresentation Presentation { get; }

  public IReadOnlyList<int> UncoveredLines { get; }

  public IReadOnlyCollection<IUnitTestsCoverageDetails> CoverageDetails { get; }
}
