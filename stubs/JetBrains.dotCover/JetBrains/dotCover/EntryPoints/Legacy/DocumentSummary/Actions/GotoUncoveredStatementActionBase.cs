// Stands in for the coverage engine's action that moves the caret to the next (or previous) uncovered statement of the document, wrapping around.
using JetBrains.Application.UI.Actions;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Actions;

public abstract class GotoUncoveredStatementActionBase : IExecutableAction
{
  protected abstract GotoStatementDirection Direction { get; }

  public virtual bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) =>
    context.GetData(DocumentSummaryDataConstants.IndicatorContext)?.UncoveredLines.Count > 0;

  public virtual void Execute(IDataContext context, DelegateExecute nextExecute)
  {
    var summary = context.GetData(DocumentSummaryDataConstants.IndicatorContext);
    if (summary == null || summary.UncoveredLines.Count == 0) return;
    var caret = summary.TextControl.Caret;
    var lines = summary.UncoveredLines.OrderBy(l => l).ToList();
    var target = Direction == GotoStatementDirection.GotoNext
      ? lines.Where(l => l > caret.Line).DefaultIfEmpty(lines.First()).First()
      : lines.Where(l => l < caret.Line).DefaultIfEmpty(lines.Last()).Last();
    caret.MoveToLine(target);
  }
}
