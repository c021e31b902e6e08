// How the tests covering a line's statements ended: statements covered by none, by passing tests only, by a failed test.
namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting
{
  public sealed record CoverageSummary(int UncoveredStatementsCount, int CoveredBySuccessfulTestsCount, int CoveredByFailedTestsCount, bool AllRangesAreNormal);
}
