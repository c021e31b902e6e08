// Stands in for the coverage engine's tooltip of a line marker: how many tests cover the line's statements, and how many of them failed.
using System.Collections.Generic;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;

[JetBrains.Application.ShellComponent]
public class UnitTestsCoverageMarkerTooltipBuilder : IUnitTestsCoverageMarkerTooltipBuilder
{
  public RichTextBlock BuildTooltip(List<StatementCoverageInfo<IUnitTestsCoverageDetails>> statements)
  {
    var block = new RichTextBlock();
    foreach (var statement in statements)
      block.Add(new RichText($"Covered by {statement.CoverageDetails.TotalTestsCount} tests, {statement.CoverageDetails.FailedTestsCount} failed"));
    return block;
  }
}
