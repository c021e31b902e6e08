// Stands in for the coverage engine's navigation from the editor's caret line to the tests covering its statements.
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.DocumentModel;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;
using JetBrains.TextControl.DataContext;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public abstract class ShowCoveringTestsEditorContextProviderBase : IContextNavigationProvider
{
  public bool IsAvailable(IDataContext context) => GetTestViewer(context) != null && CaretLineCoverage(context) != null;

  public void Execute(IDataContext context)
  {
    var viewer = GetTestViewer(context);
    if (viewer == null || CaretLineCoverage(context) is not { } coverage) return;
    var range = new DocumentOffsetRange(new DocumentOffset(coverage.Range.StartOffset), new DocumentOffset(coverage.Range.EndOffset));
    viewer.ShowTestsInEditor(coverage.Details, new DocumentInfo(coverage.Range.Document.Moniker, range), null!);
  }

  protected abstract TestViewerBase GetTestViewer(IDataContext context);

  /// <summary>The tests' coverage of the first statement on the caret's line, with the line's range.</summary>
  private static (IUnitTestsCoverageDetails Details, DocumentRange Range)? CaretLineCoverage(IDataContext context)
  {
    if (context.TextControl() is not { } textControl) return null;
    var document = textControl.Document;
    var line = textControl.Caret.Line - 1;
    var start = document.Lines.Take(line).Sum(text => text.Length + 1);
    var range = new DocumentRange(document, start, start + document.Lines[line].Length);
    var markup = context.TryGetSolution()?.TryGetComponent<IDocumentCoverageMarkupProvider>()?.TryGetOrCreateCoverageMarkup(document, Lifetime.Eternal);
    var details = markup?.GetCoverageOver(range).Select(s => s.Second.CoverageDetails).OfType<IUnitTestsCoverageDetails>().FirstOrDefault();
    return details == null ? null : (details, range);
  }
}
