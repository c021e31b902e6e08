/*
 * Tracks, for one document, which coverage background and line-marker highlighters belong to which
 * statements. Backgrounds sit in one statement-to-set map. Line markers are indexed both ways,
 * marker to statements and statement to markers, and AddLineMarkers and RemoveLineMarkers update
 * both sides together. GetStatementsWithCommonLineMarkers walks the two line-marker maps in turn
 * to find the statements joined through shared markers.
 */
using System.Collections.Generic;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Background;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers;
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting
{
  internal class DocumentHighlightersInfo
  {
    /// <summary>
    /// Reverse index of StatementLineMarkers; every marker/statement pair added or removed is
    /// mirrored here so lookups in either direction agree.
    /// </summary>
    private readonly OneToSetMap<IHighlighter, StatementId> myLineMarkerToInvolvedStatements;

    public DocumentHighlightersInfo()
    {
      myLineMarkerToInvolvedStatements = new OneToSetMap<IHighlighter, StatementId>();
      StatementBackgrounds = new OneToSetMap<StatementId, RiderCoverageBackgroundHighlighter>();
      StatementLineMarkers = new OneToSetMap<StatementId, RiderCoverageLineMarkerHighlighter>();
    }

    public OneToSetMap<StatementId, RiderCoverageBackgroundHighlighter> StatementBackgrounds { get; }

    public OneToSetMap<StatementId, RiderCoverageLineMarkerHighlighter> StatementLineMarkers { get; }

    public void AddBackgrounds(OneToListMap<StatementId, RiderCoverageBackgroundHighlighter> backgrounds)
    {
      foreach (var statementId in backgrounds.Keys)
      {
        StatementBackgrounds.AddRange(statementId, backgrounds[statementId]);
      }
    }

    /// <summary>
    /// Keyed by marker; each of a marker's statements is recorded under the marker here and the
    /// marker is recorded under each statement.
    /// </summary>
    public void AddLineMarkers(OneToListMap<RiderCoverageLineMarkerHighlighter, StatementId> lineMarkers)
    {
      foreach (var statementIdAndLineMarkers in lineMarkers)
      {
        var lineMarkerHighlighter = statementIdAndLineMarkers.Key;
        var statements = statementIdAndLineMarkers.Value;

        myLineMarkerToInvolvedStatements.AddRange(lineMarkerHighlighter, statements);

        foreach (var statement in statements)
        {
          StatementLineMarkers.Add(statement, lineMarkerHighlighter);
        }
      }
    }

    public void RemoveBackgrounds(IEnumerable<StatementId> statementIds)
    {
      foreach (var statementId in statementIds)
      {
        StatementBackgrounds.RemoveKey(statementId);
      }
    }

    public void RemoveLineMarkers(IEnumerable<StatementId> statementIds)
    {
      foreach (var statementId in statementIds)
      {
        // Fetched before the key is dropped so each of the statement's markers can then be cleaned
        // out of the reverse map.
        var lineMarkers = StatementLineMarkers[statementId];
        StatementLineMarkers.RemoveKey(statementId);

        foreach (var lineMarker in lineMarkers)
        {
          // Only this statement leaves the marker's set; a marker shared with other statements
          // stays indexed for them.
          myLineMarkerToInvolvedStatements.Remove(lineMarker, statementId);
        }
      }
    }

    /// <summary>
    /// Transitive closure over shared markers: if marker M1 covers S1 and S2 and marker M2 covers
    /// S2 and S3, starting from S1 yields {S1, S2, S3}. The start statement is included even when
    /// it has no markers.
    /// </summary>
    public IEnumerable<StatementId> GetStatementsWithCommonLineMarkers(StatementId statementId)
    {
      var result = new JetHashSet<StatementId> {statementId};
      CollectStatementsWithCommonLineMarkersRec(statementId, result);
      return result;
    }

    public IEnumerable<StatementId> GetInvolvedStatements(IHighlighter lineMarker)
    {
      return myLineMarkerToInvolvedStatements[lineMarker];
    }

    private void CollectStatementsWithCommonLineMarkersRec(StatementId statementId, ISet<StatementId> result)
    {
      foreach (var lineMarker in StatementLineMarkers[statementId])
      {
        foreach (var nextStatementId in myLineMarkerToInvolvedStatements[lineMarker])
        {
          // Add returns false for a statement already collected, which stops recursion on cycles
          // and repeats.
          if (result.Add(nextStatementId))
            CollectStatementsWithCommonLineMarkersRec(nextStatementId, result);
        }
      }
    }
  }
}
