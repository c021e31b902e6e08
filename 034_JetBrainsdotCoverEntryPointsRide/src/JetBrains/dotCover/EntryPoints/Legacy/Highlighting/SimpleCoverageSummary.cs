// How many statements of a line are covered and uncovered, and whether all their ranges still match the text.
namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting
{
  public sealed record SimpleCoverageSummary(int CoveredStatementsCount, int UncoveredStatementsCount, bool AllRangesAreNormal);
}
