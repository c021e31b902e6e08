// Stands in for the coverage engine's statement counts of a coverage tree node.

namespace JetBrains.dotCover.Workspace.Contract.CoverageAnalysis;

public sealed class CoverageDetails
{
  public CoverageDetails(int totalStatements, int coveredStatements)
  {
    TotalStatements = totalStatements;
    CoveredStatements = coveredStatements;
  }

  public int TotalStatements { get; }

  public int CoveredStatements { get; }

  /// <summary>
  /// Whole percents, rounded down; a node without statements counts as fully covered.
  /// </summary>
  public int CoveragePercent => TotalStatements == 0 ? 100 : CoveredStatements * 100 / TotalStatements;
}
