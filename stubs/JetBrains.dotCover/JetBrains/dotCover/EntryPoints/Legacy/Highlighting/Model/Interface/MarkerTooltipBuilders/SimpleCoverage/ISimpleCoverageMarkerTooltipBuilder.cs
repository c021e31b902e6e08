// Stands in for the coverage engine's tooltip of a line marker: how many statements of the line are covered.
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;

public interface ISimpleCoverageMarkerTooltipBuilder
{
  RichTextBlock BuildTooltip(int coveredStatementsCount, int uncoveredStatementsCount, bool allRangesAreNormal);
}
