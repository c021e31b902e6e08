// Stands in for the coverage engine's tooltip of a line marker: how many statements of the line are covered.
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;

[JetBrains.Application.ShellComponent]
public class SimpleCoverageMarkerTooltipBuilder : ISimpleCoverageMarkerTooltipBuilder
{
  public RichTextBlock BuildTooltip(int coveredStatementsCount, int uncoveredStatementsCount, bool allRangesAreNormal)
  {
    var block = new RichTextBlock();
    block.Add(new RichText($"Covered statements: {coveredStatementsCount}, uncovered: {uncoveredStatementsCount}"));
    if (!allRangesAreNormal) block.Add(new RichText("The code was changed since the coverage was collected"));
    return block;
  }
}
