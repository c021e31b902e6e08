/*
 * Builds covering-tests code vision entries: coverage details for a declared element become
 * display text, tooltip, expanded text and an icon, wrapped in a highlighting tied to this
 * provider. Display text and expanded text choose a resource string by succeeded count (zero, one,
 * many) and by whether any tests failed. Outdated details add an italic asterisk to the display
 * text and an HTML notice before the tooltip text. The provider reports itself available in any
 * solution and declares an ordering after "Derived symbols" and before "Extension methods".
 */
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Annotations;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.Resources;
using JetBrains.DocumentModel;
using JetBrains.IDE.UI.Extensions;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Daemon.CodeInsights;
using JetBrains.Rider.Backend.Platform.Icons;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CodeInsights {
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  internal class CoveringTestsCodeInsightsProvider : ICoveringTestsCodeInsightsProvider {
    private readonly IconHost myIconHost;

    public CoveringTestsCodeInsightsProvider([NotNull] IconHost iconHost) {
      myIconHost = iconHost;
      RelativeOrderings = new List<CodeVisionRelativeOrdering>(2) {
        new CodeVisionRelativeOrderingAfter("Derived symbols"),
        new CodeVisionRelativeOrderingBefore("Extension methods"),
      };
    }

    public string ProviderId => Id;
    public string DisplayName => Strings.CoveringTests_Text;
    public CodeVisionAnchorKind DefaultAnchor => CodeVisionAnchorKind.Default;
    public ICollection<CodeVisionRelativeOrdering> RelativeOrderings { get; }

    public bool IsAvailableIn(ISolution solution) {
      return true;
    }

    public ICoveringTestsCodeInsightsHighlighting CreateHighlighting(
      string declaredElementName, IUnitTestsCoverageDetails coverageDetails, DocumentRange range
    ) {
      // The tooltip reuses the expanded text and differs from it only by the notice added for
      // outdated details.
      var displayRichText = GetHighlightingRichText(coverageDetails);
      var tooltipText = GetHighlightingTooltipText(coverageDetails);
      var moreText = GetHighlightingMoreText(coverageDetails);
      var iconId = GetHighlightingIconId();
      return new CoveringTestsCodeInsightsHighlighting(
        range, declaredElementName, coverageDetails, displayRichText.ToModelRichText(),
        tooltipText, moreText, this, myIconHost.Transform(iconId), null);
    }

    /// <summary>
    /// No extra actions are handled, so any action click does nothing.
    /// </summary>
    public void OnExtraActionClick(CodeInsightHighlightInfo highlightInfo, string actionId, ISolution solution) {
    }

    private static RichText GetHighlightingRichText(IUnitTestsCoverageDetails details) {
      var succeedCount = details.GetSucceedTestsCount();
      // For example, 2 succeeded with 1 failed formats SomeTestsSucceedWithFailed with (2, 1); 0
      // succeeded with 1 failed picks OneTestFailed; 0 succeeded with 3 failed formats
      // SomeTestsFailed with 3.
      var text = succeedCount switch {
        0 => details.FailedTestsCount == 1 ? Strings.CodeInsights_OneTestFailed : Strings.CodeInsights_SomeTestsFailed.FormatEx(details.FailedTestsCount),
        1 => details.FailedTestsCount > 0 ? Strings.CodeInsights_OneTestSucceedWithFailed.FormatEx(details.FailedTestsCount) : Strings.CodeInsights_OneTestSucceed,
        _ => details.FailedTestsCount > 0 ? Strings.CodeInsights_SomeTestsSucceedWithFailed.FormatEx(succeedCount, details.FailedTestsCount) : Strings.CodeInsights_SomeTestsSucceed.FormatEx(succeedCount),
      };

      if (!details.IsOutdated())
        return new RichText(text);
      // Outdated results keep the same wording but gain " *" and italic style.
      return new RichText(text + " *", new TextStyle(JetFontStyles.Italic));
    }

    private static string GetHighlightingMoreText(IUnitTestsCoverageDetails details) {
      var succeedCount = details.GetSucceedTestsCount();
      // Same case split as GetHighlightingRichText but with the covering-test strings; a change to
      // one split should be matched in the other.
      return succeedCount switch {
        0 => details.FailedTestsCount == 1 ? Strings.CodeInsights_OneCoveringTestFailed : Strings.CodeInsights_SomeCoveringTestsFailed.FormatEx(details.FailedTestsCount),
        1 => details.FailedTestsCount > 0 ? Strings.CodeInsights_OneCoveringTestSucceedWithFailed.FormatEx(details.FailedTestsCount) : Strings.CodeInsights_OneCoveringTestSucceed,
        _ => details.FailedTestsCount > 0 ? Strings.CodeInsights_SomeCoveringTestsSucceedWithFailed.FormatEx(succeedCount, details.FailedTestsCount) : Strings.CodeInsights_SomeCoveringTestsSucceed.FormatEx(succeedCount),
      };
    }

    private static string GetHighlightingTooltipText(IUnitTestsCoverageDetails details) {
      var text = GetHighlightingMoreText(details);
      if (details.IsOutdated())
        text = "<html>" + Strings.CodeInsights_OutdatedInfo + "<br>" + text + "</html>";
      return text;
    }

    /// <summary>
    /// The neutral icon is used whatever the pass and fail counts are.
    /// </summary>
    private static IconId GetHighlightingIconId() {
      return DotCoverThemedIcons.CodeInsightsNeutral.Id;
    }

    /// <summary>
    /// Also returned as ProviderId.
    /// </summary>
    public const string Id = "Covering tests";
  }
}
