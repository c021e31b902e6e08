/*
 * Builds the dotCover editor settings page, where every control is bound to an EditorSettingsKey
 * setting: a master switch for coverage highlighting, a radio group choosing markers, full-line or
 * both, and checkboxes for test-result colors, shaped markers and the document coverage indicator.
 * Controls are added in display order in the constructor, and the page sits second under the main
 * dotCover page.
 */
using JetBrains.Application.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.dotCover.EntryPoints.Legacy.Options;
using JetBrains.dotCover.EntryPoints.Properties;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  [DotCoverOptionsPage(PageId, typeof(DotCoverThemedIcons.OptionsEditor), HelpId.DotCoverEditor,
    ParentId = DotCoverOptionsPage.PageId,
    Sequence = 2,
    NameResourceName = nameof(Strings.DotCoverOptions_Editor_PageTitle),
    NameResourceType = typeof(Strings))]
  public class DotCoverEditorOptionsPage : BeSimpleOptionsPage
  {
    private const string PageId = "DotCoverEditorPageId";

    public DotCoverEditorOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext) :
      base(lifetime, optionsPageContext, optionsSettingsSmartContext)
    {
      // The other controls here are not bound to this switch, so they stay editable when
      // highlighting is turned off.
      AddBoolOption<EditorSettingsKey>(EditorSettingsKey.HighlightingEnabledExpression,
        Strings.DotCoverOptions_Editor_HighlightingEnabled);
      AddSpacer();

      // Each option's stored string comes from HighlightingModeSerializer, keeping saved values in
      // the form that serializer writes for the HighlightingMode value.
      AddRadioOption<EditorSettingsKey, string>(EditorSettingsKey.HighlightingModeStringExpression,
        Strings.DotCoverOptions_Editor_HighlightingMode, new[]
        {
          new RadioOptionPoint(
            HighlightingModeSerializer.Serialize(HighlightingMode.OnlyMarkers),
            Strings.DotCoverOptions_Editor_HighlightingMode_OnlyMarkers),
          new RadioOptionPoint(
            HighlightingModeSerializer.Serialize(HighlightingMode.OnlyFullLine),
            Strings.DotCoverOptions_Editor_HighlightingMode_OnlyFullLine),
          new RadioOptionPoint(
            HighlightingModeSerializer.Serialize(HighlightingMode.MarkersAndFullLine),
            Strings.DotCoverOptions_Editor_HighlightingMode_MarkersAndFullLine)
        });
      AddBoolOption<EditorSettingsKey>(
        EditorSettingsKey.ConsiderUnitTestResultsInHighlightingColorsExpression,
        Strings.DotCoverOptions_Editor_ConsiderUnitTestResultsInHighlightingColors);
      // Indented so the explanation reads as belonging to the test-results checkbox just above it
      // rather than to the next option.
      using (Indent())
        AddCommentText(Strings.DotCoverOptions_Editor_ConsiderUnitTestResultsInHighlightingColors_Description);
      AddBoolOption<EditorSettingsKey>(EditorSettingsKey.UseShapedMarkersExpression,
        Strings.DotCoverOptions_Editor_UseShapedMarkers);
      AddBoolOption<EditorSettingsKey>(EditorSettingsKey.ShowDocumentCoverageIndicatorExpression,
        Strings.DotCoverOptions_Editor_ShowDocumentCoverageIndicator);
    }
  }
}
