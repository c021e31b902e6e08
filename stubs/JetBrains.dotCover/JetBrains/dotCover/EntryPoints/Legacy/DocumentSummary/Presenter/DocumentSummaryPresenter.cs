// Stands in for the coverage engine's summary of an open document, renewed while the editor is open.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;
using JetBrains.TextControl;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter;

public class DocumentSummaryPresenter
{
  private readonly ITextControl myTextControl;
  private readonly List<DocumentSummaryPresentationFactory> myFactories;

  public DocumentSummaryPresenter(Lifetime lifetime, ITextControl textControl, IEnumerable<DocumentSummaryPresentationFactory> factories,
    ISettingsStore settingsStore, IShellLocks shellLocks)
  {
    myTextControl = textControl;
    myFactories = factories.ToList();
    // The presentation is computed once here. The lifetime, settingsStore and shellLocks arguments
    // are ignored, so it is not renewed when the coverage or the document changes.
    Presentation.Value = myFactories.Select(f => f.CreatePresentation(textControl.Document)).FirstOrDefault(p => p != null)!;
  }

  public IProperty<DocumentSummaryPresentation> Presentation { get; } = new Property<DocumentSummaryPresentation>("Presentation");

  public DocumentSummaryContext? CreateContext()
  {
    if (Presentation.Value == null) return null;
    var statements = myFactories.SelectMany(f => f.GetStatements(myTextControl.Document)).ToList();
    return new DocumentSummaryContext(myTextControl, Presentation.Value, statements.Where(s => !s.IsCovered).Select(s => s.Line).ToList(),
      statements.Where(s => s.IsCovered).Select(s => (DocumentsMarkup.Model.Interface.UnitTesting.IUnitTestsCoverageDetails) new LineTestsCoverage(s)).ToList());
  }
}
