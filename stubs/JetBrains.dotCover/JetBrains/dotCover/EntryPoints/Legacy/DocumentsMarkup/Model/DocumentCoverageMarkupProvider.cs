// Stands in for the coverage engine's coverage of open documents, read from the snapshot's per-line hits: each hit line of the document is one statement over the line's text.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DocumentModel;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model;

public class DocumentCoverageMarkupProvider : IDocumentCoverageMarkupProvider
{
  private readonly CoverageSnapshot mySnapshot;

  public DocumentCoverageMarkupProvider(CoverageSnapshot snapshot) => mySnapshot = snapshot;

  public IDocumentCoverageMarkup? TryGetOrCreateCoverageMarkup(IDocument document, Lifetime lifetime)
  {
    var statements = mySnapshot.StatementsOf(document.Moniker).Select((s, index) =>
    {
      var line = s.Line.Line - 1;
      var start = document.Lines.Take(line).Sum(text => text.Length + 1);
      var text = document.Lines[line];
      var range = new TextRange(start + text.Length - text.TrimStart().Length, start + text.TrimEnd().Length);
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

    public bool IsSyncWithDocument() => true;

    public IEnumerable<Pair<TextRange, StatementCoverageInfo>> GetCoverageOver(DocumentRange range) =>
      myStatements.Where(s => s.First.StartOffset < range.EndOffset && s.First.EndOffset > range.StartOffset);

    public IEnumerable<Pair<TextRange, StatementCoverageInfo>> TryGetStatementCoverage(StatementId statementId) =>
      myStatements.Where(s => s.Second.StatementInfo.StatementId == statementId);
  }
}
