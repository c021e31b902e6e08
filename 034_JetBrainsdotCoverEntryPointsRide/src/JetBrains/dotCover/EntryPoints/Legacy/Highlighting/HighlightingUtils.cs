// Sums up the coverage of a line's statements for its gutter marker: the marker's attribute id, fading and shape.
using System.Collections.Generic;
using System.Linq;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.Rider.Model;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting
{
  public static class HighlightingUtils
  {
    private const string Covered = "dotCover Line Marker (Covered)";
    private const string Uncovered = "dotCover Line Marker (Uncovered)";
    private const string CoveredBySuccessfulTests = "dotCover Line Marker (Covered by Successful Tests)";
    private const string CoveredByFailedTests = "dotCover Line Marker (Covered by Failed Tests)";

    public static SimpleCoverageSummary GetSimpleCoverageSummary(IReadOnlyCollection<StatementCoverageInfo> statements) =>
      new(statements.Count(s => s.CoverageDetails.IsCovered), statements.Count(s => !s.CoverageDetails.IsCovered),
        statements.All(s => s.StatementInfo.RangeStatus == RangeStatus.Normal));

    public static CoverageSummary GetCoverageSummary(IReadOnlyCollection<StatementCoverageInfo<IUnitTestsCoverageDetails>> statements) =>
      new(statements.Count(s => s.CoverageDetails.TotalTestsCount == 0),
        statements.Count(s => s.CoverageDetails.TotalTestsCount > 0 && s.CoverageDetails.FailedTestsCount == 0),
        statements.Count(s => s.CoverageDetails.FailedTestsCount > 0),
        statements.All(s => s.StatementInfo.RangeStatus == RangeStatus.Normal));

    /// <summary>A line with any uncovered statement is marked uncovered.</summary>
    public static string GetHighlighterId(SimpleCoverageSummary summary) => summary.UncoveredStatementsCount > 0 ? Uncovered : Covered;

    /// <summary>Uncovered wins, then a failed test; without test results a covered line is plainly covered.</summary>
    public static string GetHighlighterId(CoverageSummary summary, bool considerTestResults)
    {
      if (summary.UncoveredStatementsCount > 0) return Uncovered;
      if (!considerTestResults) return Covered;
      return summary.CoveredByFailedTestsCount > 0 ? CoveredByFailedTests : CoveredBySuccessfulTests;
    }

    /// <summary>A marker fades when its ranges no longer match the text, or, with test results, when tests of both outcomes cover it.</summary>
    public static bool IsFadingNeeded(CoverageSummary summary, bool considerTestResults) =>
      !summary.AllRangesAreNormal || considerTestResults && summary.CoveredByFailedTestsCount > 0 && summary.CoveredBySuccessfulTestsCount > 0;

    /// <summary>Shaped markers tell uncovered (triangle) from covered (circle) lines beside their colour.</summary>
    public static RdDotCoverLineMarkerShape GetMarkerShape(bool useShapedMarkers, bool considerTestResults, string attributeId)
    {
      if (!useShapedMarkers) return RdDotCoverLineMarkerShape.Rectangle;
      return attributeId == Uncovered || considerTestResults && attributeId == CoveredByFailedTests
        ? RdDotCoverLineMarkerShape.Triangle
        : RdDotCoverLineMarkerShape.Circle;
    }
  }
}
