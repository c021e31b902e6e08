// Stands in for the coverage engine's statement with its coverage of a known kind.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public class StatementCoverageInfo<T> : StatementCoverageInfo where T : class, ICoverageDetails
{
  public StatementCoverageInfo(IStatementInfo statementInfo, T coverageDetails) : base(statementInfo, coverageDetails)
  {
    CoverageDetails = coverageDetails;
  }

  public new T CoverageDetails { get; }
}
