/*
 * Adds an extension that finds the text control in a data context and returns its protocol id, or
 * null if the context holds no text control.
 */
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised;
using JetBrains.Application.UI.Actions;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.TextControl.DataContext;
using JetBrains.Annotations;
using JetBrains.RdBackend.Common.Features.TextControls;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.DocumentSummary.Actions
{
  static class DocumentSummaryActionHelper
  {
    [CanBeNull]
    public static TextControlId GetTextControlId(this IDataContext context)
    {
      var textControl = context.GetData(TextControlDataConstants.TEXT_CONTROL);
      // Callers must handle null; the covering-tests action returns early in that case.
      if (textControl == null)
        return null;
      return textControl.GetTextControlId();
    }
  }
}
