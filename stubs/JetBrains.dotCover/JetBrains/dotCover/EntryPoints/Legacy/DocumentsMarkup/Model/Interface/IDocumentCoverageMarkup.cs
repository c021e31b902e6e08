// Stands in for the coverage engine's coverage of an open document's statements.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.DocumentModel;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public interface IDocumentCoverageMarkup
{
  ISource<CoverageChangedEventArgs> CoverageChanged { get; }

  bool IsSyncWithDocument();

  IEnumerable<Pair<TextRange, StatementCoverageInfo>> GetCoverageOver(DocumentRange range);

  IEnumerable<Pair<TextRange, StatementCoverageInfo>> TryGetStatementCoverage(StatementId statementId);

  /// <summary>The coverage of all the node's statements in the document taken together; null when it has none here.</summary>
  ICoverageDetails? TryGetAggregatedCoverageDetails(CoverageNodeId nodeId);
}
