// Stands in for the coverage engine's summaries of documents: the statements of the document's file in the active workspace's snapshot.
using System.IO;
using System.Linq;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter;

[SolutionComponent]
public class DocumentSummaryPresentationFactory
{
  private readonly IActiveWorkspaceTracker myTracker;

  public DocumentSummaryPresentationFactory(IActiveWorkspaceTracker tracker) => myTracker = tracker;

  /// <summary>
  /// The statements of the document's file; none without an active snapshot.
  /// </summary>
  public LineHits[] GetStatements(IDocument document) =>
    myTracker.ActiveWorkspace.Value?.SnapshotContainer.Value?.GetComponent<CoverageSnapshot>().Lines
      .Where(l => l.IsIn(document)).OrderBy(l => l.Line).ToArray() ?? new LineHits[0];

  public DocumentSummaryPresentation? CreatePresentation(IDocument document)
  {
    var statements = GetStatements(document);
    if (statements.Length == 0) return null;
    var covered = statements.Count(s => s.IsCovered);
    var state = covered == 0 ? DocumentSummaryState.NotCovered : covered == statements.Length ? DocumentSummaryState.FullyCovered : DocumentSummaryState.PartiallyCovered;
    var tests = statements.SelectMany(s => s.TestHits.Keys).Distinct().Count();
    return new DocumentSummaryPresentation(state, false, tests > 0,
      new RichText($"{Path.GetFileName(document.Moniker)}: {covered} of {statements.Length} statements covered\n{tests} covering tests"));
  }
}
