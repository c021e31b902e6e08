// Stands in for the coverage engine's keys of document coverage in a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary;

public static class DocumentSummaryDataConstants
{
  public static readonly DataConstant<DocumentSummaryContext> IndicatorContext = new("DocumentSummary.IndicatorContext");
}
