// Stands in for the coverage engine's change of a document's coverage: statements whose ranges changed and method nodes whose coverage changed; null means all.
using System.Collections.Generic;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public sealed class CoverageChangedEventArgs
{
  public static readonly CoverageChangedEventArgs EverythingChanged = new(null, null);

  public CoverageChangedEventArgs(ICollection<StatementId>? statementsWithChangedRanges, IReadOnlySet<CoverageNodeId>? nodesWithChangedCoverageDetails)
  {
    StatementsWithChangedRanges = statementsWithChangedRanges;
    NodesWithChangedCoverageDetails = nodesWithChangedCoverageDetails;
  }

  public ICollection<StatementId>? StatementsWithChangedRanges { get; }

  public IReadOnlySet<CoverageNodeId>? NodesWithChangedCoverageDetails { get; }
}
