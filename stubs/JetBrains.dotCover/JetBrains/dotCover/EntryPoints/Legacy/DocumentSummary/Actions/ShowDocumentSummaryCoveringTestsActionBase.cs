// Stands in for the coverage engine's action that shows the tests covering the document.
using JetBrains.Application.UI.Actions;
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Actions;

public abstract class ShowDocumentSummaryCoveringTestsActionBase : IExecutableAction
{
  public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) =>
    context.GetData(DocumentSummaryDataConstants.IndicatorContext)?.CoverageDetails.Count > 0;

  public void Execute(IDataContext context, DelegateExecute nextExecute)
  {
    var summary = context.GetData(DocumentSummaryDataConstants.IndicatorContext);
    if (summary != null) ShowTests(context, summary.CoverageDetails);
  }

  protected abstract void ShowTests(IDataContext context, IReadOnlyCollection<IUnitTestsCoverageDetails> details);
}
