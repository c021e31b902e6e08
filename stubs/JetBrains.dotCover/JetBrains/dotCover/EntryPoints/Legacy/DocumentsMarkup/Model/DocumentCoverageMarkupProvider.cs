// Stands in for the coverage engine's coverage of open documents, read from the active workspace's snapshot's per-line hits: each hit line of the document is one statement over the line's text.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DocumentModel;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model;

[SolutionComponent]
public class DocumentCoverageMarkupProvider : IDocumentCoverageMarkupProvider
{
  private readonly IActiveWorkspaceTracker myTracker;

  public DocumentCoverageMarkupProvider(IActiveWorkspaceTracker tracker) => myTracker = tracker;

  public IDocumentCoverageMarkup? TryGetOrCreateCoverageMarkup(IDocument document, Lifetime lifetime)
  {
    var snapshot = myTracker.ActiveWorkspace.Value?.SnapshotContainer.Value?.GetComponent<CoverageSnapshot>();
    if (snapshot == null) return null;
    var statements = snapshot.StatementsOf(document).Select((s, index) =>
    {
      var line = s.Line.Line - 1;
      var start = document.Lines.Take(line).Sum(text => text.Length + 1);
      var text = document.Lines[line];
      var range = new TextRange(start + text.Length - text.TrimStart().Length, start + text.TrimEnd().Length);
      // Every statement here gets RangeStatus.Normal and ZIndex 0, so the Modified state for
      // edited ranges is never set in this stub.
      var info = new StatementCoverageInfo(new StatementInfo(new StatementId(s.MethodNodeId, index), RangeStatus.Normal, 0), new LineTestsCoverage(s.Line));
      return new Pair<TextRange, StatementCoverageInfo>(range, info);
    }).ToList();
    return statements.Count == 0 ? null : new DocumentCoverageMarkup(statements);
  }

  private sealed record StatementInfo(StatementId StatementId, RangeStatus RangeStatus, int ZIndex) : IStatementInfo;

  private sealed class DocumentCoverageMarkup : IDocumentCoverageMarkup
  {
    private readonly List<Pair<TextRange, StatementCoverageInfo>> myStatements;

    public DocumentCoverageMarkup(List<Pair<TextRange, StatementCoverageInfo>> statements) => myStatements = statements;

    public ISource<CoverageChangedEventArgs> CoverageChanged { get; } = new Signal<CoverageChangedEventArgs>();

    /// <summary>
    /// Always true in this stub, and CoverageChanged never fires, so ranges stay as computed from
    /// the text when the markup was created, even after edits.
    /// </summary>
    public bool IsSyncWithDocument() => true;

    public IEnumerable<Pair<TextRange, StatementCoverageInfo>> GetCoverageOver(DocumentRange range) =>
      myStatements.Where(s => s.First.StartOffset < range.EndOffset && s.First.EndOffset > range.StartOffset);

    public IEnumerable<Pair<TextRange, StatementCoverageInfo>> TryGetStatementCoverage(StatementId statementId) =>
      myStatements.Where(s => s.Second.StatementInfo.StatementId == statementId);

    public ICoverageDetails? TryGetAggregatedCoverageDetails(CoverageNodeId nodeId)
    {
      var lines = myStatements.Where(s => s.Second.StatementInfo.StatementId.MethodNodeId == nodeId)
        .Select(s => ((LineTestsCoverage) s.Second.CoverageDetails).Line).ToList();
      return lines.Count == 0 ? null : LineTestsCoverage.Aggregate(lines);
    }
  }
}
