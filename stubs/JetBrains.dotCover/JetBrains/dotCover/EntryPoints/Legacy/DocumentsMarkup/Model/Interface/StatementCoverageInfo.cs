// Stands in for the coverage engine's statement with its coverage.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public class StatementCoverageInfo
{
  public StatementCoverageInfo(IStatementInfo statementInfo, ICoverageDetails coverageDetails)
  {
    StatementInfo = statementInfo;
    CoverageDetails = coverageDetails;
  }

  public IStatementInfo StatementInfo { get; }

  public ICoverageDetails CoverageDetails { get; }

  /// <summary>The same statement typed by its details' kind, or null when they are of another kind.</summary>
  public StatementCoverageInfo<T>? TryCastCoverageDetails<T>() where T : class, ICoverageDetails =>
    CoverageDetails is T details ? new StatementCoverageInfo<T>(StatementInfo, details) : null;
}
