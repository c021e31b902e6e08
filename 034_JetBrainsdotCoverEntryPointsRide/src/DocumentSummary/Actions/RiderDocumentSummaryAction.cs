/*
 * Defines two editor actions built on the per-editor document coverage summary. The
 * go-to-next-uncovered action hides itself first and lets the base class decide. It then reads the
 * indicator for the current editor from the solution's dotCover protocol model and shows an icon
 * and an HTML tooltip built from it. The covering-tests action turns each coverage detail into a
 * test getter and opens the covering-tests popup tied to the current editor. The indicators read
 * here are the ones RiderDocumentSummaryHostManager writes into the DocumentSummaryHost map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Actions;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Features.ProjectModelFeatures;
using JetBrains.dotCover.Resources;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.TextControl;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.Icons;
using JetBrains.Annotations;
using JetBrains.Application.UI.ActionsRevised;
using JetBrains.dotCover.EntryPoints.Legacy.Features.ProjectModelFeatures;
using JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CoveringTestsPopup;
using JetBrains.Platform.RdFramework.Dispatcher;
using JetBrains.RdBackend.Common.Features.TextControls;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.DocumentSummary.Actions
{
  [Action(
    typeof (Strings),
    nameof (Strings.GotoNextUncoveredStatementActionText))]
  public class RiderDocumentSummaryAction : GotoUncoveredStatementActionBase
  {
    protected override GotoStatementDirection Direction => GotoStatementDirection.GotoNext;

    public override bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      // Hidden first, so every early false return leaves the action invisible; it becomes visible
      // only once an indicator is found.
      presentation.Visible = false;

      if (!base.Update(context, presentation, nextUpdate))
      {
        return false;
      }

      var indicator = GetDocumentIndicator(context);
      if (indicator == null)
      {
        return false;
      }

      presentation.Image = GetIcon(indicator.State, indicator.Outdated);
      // The tooltip's rich-text lines are turned into one HTML string used as the action's text.
      presentation.Text = ToHtml(indicator.ToolTip.Lines);
      presentation.Visible = true;

      return true;
    }

    /// <summary>
    /// Maps five states to three icons. PartiallyCovered gets the neutral icon. NotCovered and
    /// FailureLineByLineCoverage get the failure icon. Covered and SuccessLineByLineCoverage get
    /// the success icon. Any other value throws.
    /// </summary>
    private static IconId GetIcon(RdDotCoverDocumentSummaryStateType state, bool isOutdated)
    {
      switch (state)
      {
        case RdDotCoverDocumentSummaryStateType.PartiallyCovered:
          return DotCoverThemedIcons.DocumentSummaryNeutral.Id;

        case RdDotCoverDocumentSummaryStateType.NotCovered:
          return DotCoverThemedIcons.DocumentSummaryFailure.Id;

        case RdDotCoverDocumentSummaryStateType.Covered:
          return DotCoverThemedIcons.DocumentSummarySuccess.Id;

        case RdDotCoverDocumentSummaryStateType.FailureLineByLineCoverage:
          return DotCoverThemedIcons.DocumentSummaryFailure.Id;

        case RdDotCoverDocumentSummaryStateType.SuccessLineByLineCoverage:
          return DotCoverThemedIcons.DocumentSummarySuccess.Id;

        default:
          throw new ArgumentOutOfRangeException(nameof(state), state, null);
      }
    }

    /// <summary>
    /// Returns null at the first missing piece: no solution, the summary is switched off, no text
    /// control, or no id for it. Otherwise it looks up this editor's id in the host's Indicators
    /// map.
    /// </summary>
    private RdDotCoverDocumentSummaryIndicator GetDocumentIndicator(IDataContext context)
    {
      var solution = context.GetData(ProjectModelDataConstants.SOLUTION);
      if (solution == null)
      {
        return null;
      }

      var dotCoverModel = solution.GetProtocolSolution().GetDotCoverModel();
      var documentSummaryHost = dotCoverModel.DocumentSummaryHost;

      // IsEnabled is fed from the ShowDocumentCoverageIndicator setting by
      // RiderDocumentSummaryHostManager, so turning the setting off hides this action.
      if (!documentSummaryHost.IsEnabled.Value)
      {
        return null;
      }

      var textControl = context.TextControl();

      if (textControl == null)
      {
        return null;
      }

      var textControlId = textControl.GetTextControlId();
      if (textControlId == null)
      {
        return null;
      }

      return documentSummaryHost.Indicators.GetValueSafe(textControlId);
    }

    /// <summary>
    /// Puts "&lt;br/&gt;" between lines and a single space between the parts of a line, with no
    /// separator before the first item. For example, lines [["Covered:", "80%"], ["Tests: 3"]] give
    /// "Covered: 80%&lt;br/&gt;Tests: 3", and an empty list gives an empty string.
    /// </summary>
    public static string ToHtml(List<RichTextModel> lines)
    {
      var result = new StringBuilder();
      for (var i = 0; i < lines.Count; i++)
      {
        if (i >= 1)
        {
          result.Append("<br/>");
        }

        for (var j = 0; j < lines[i].Parts.Count; j++)
        {
          if (j >= 1)
          {
            result.Append(" ");
          }

          result.Append(lines[i].Parts[j].Text);
        }
      }

      return result.ToString();
    }
  }

  /// <summary>
  /// The same two shortcuts are registered for both the VS and IDEA keymaps.
  /// </summary>
  [Action(
    typeof(Strings),
    nameof(Strings.ShowCoveringTestsActionText),
    VsShortcuts = new[] { "Control+Alt+K T", "Control+Alt+K Control+Alt+T" },
    IdeaShortcuts = new[] { "Control+Alt+K T", "Control+Alt+K Control+Alt+T" })]
  internal class RiderShowDocumentSummaryTestsAction : ShowDocumentSummaryCoveringTestsActionBase
  {
    // Does nothing if the context has no text control id. Otherwise it passes each detail's
    // GetCoveringTests method as a TestsGetter instead of calling it here.
    protected override void ShowTests(IDataContext context, IReadOnlyCollection<JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting.IUnitTestsCoverageDetails> details)
    {
      var textControlId = context.GetTextControlId();
      if (textControlId == null)
      {
        return;
      }

      var testGetters = details.Select(x => new TestsGetter(x.GetCoveringTests)).ToArray();
      
      // The popup is opened with the name "Document" and a context built from the editor's id.
      context.GetComponent<IRiderCoveringTestsPopupsHost>().ShowPopupWithContext("Document", new RdEditorInspectionWidgetPopupWindowContext(textControlId), testGetters);
    }
  }
}
