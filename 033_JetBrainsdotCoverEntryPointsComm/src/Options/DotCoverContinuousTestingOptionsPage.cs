using System;
using JetBrains.Annotations;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.dotCover.EntryPoints.Legacy.Options;
using JetBrains.dotCover.EntryPoints.Properties;
using JetBrains.dotCover.Model.Interface;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Resources;
using JetBrains.dotCover.Resources.Properties.ToDotCoverPlugin;
using JetBrains.Util.RichText;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  [DotCoverOptionsPage(PageId,
                         typeof(DotCoverThemedIcons.OptionsContinuousTesting),
                         HelpId.DotCoverContinuousTesting, ParentId = DotCoverOptionsPage.PageId,
                         Sequence = 1,
                         NameResourceName = nameof(Strings.DotCoverOptions_ContinuousTesting_PageTitle),
                         NameResourceType = typeof(Strings))]
  public class DotCoverContinuousTestingOptionsPage : BeSimpleOptionsPage
  {
    public interface IShortcutHelper
    {
      [NotNull] string ExplicitActionId { get; }
      [NotNull] string ChangeShortcutMenu { get; }
      /// <summary>
      /// Returns null or blank when no shortcut is assigned; the constructor treats both the same
      /// way.
      /// </summary>
      [CanBeNull] string GetShortcut();
      void NavigateToEditShortcut();
    }

    public const string PageId = "DotCoverContinuousTestingPageId";

    public DotCoverContinuousTestingOptionsPage(Lifetime lifetime,
      OptionsPageContext optionsPageContext, OptionsSettingsSmartContext optionsSettingsSmartContext,
      IShortcutHelper shortcutHelper): base(lifetime, optionsPageContext, optionsSettingsSmartContext)
    {
      AddText(Strings.DotCoverOptions_ContinuousTesting_TriggerMode_Caption);
      using (Indent())
      {
        AddBoolOption<ContinuousTestingSettingsKey>(ContinuousTestingSettingsKey.TriggerOnBuildExpression,
          Strings.DotCoverOptions_ContinuousTesting_TriggerMode_OnBuild);

        AddBoolOption<ContinuousTestingSettingsKey>(ContinuousTestingSettingsKey.TriggerOnSaveExpression,
          Strings.DotCoverOptions_ContinuousTesting_TriggerMode_OnSave);

        // Read once, when the page is built, and shared by both host branches below, so the page
        // does not update if the shortcut changes while it is open.
        var shortcut = shortcutHelper.GetShortcut();
        if (OptionsPageContext.IsReSharper)
        {
          // Replaces a missing shortcut with the "not assigned" text so the formatted caption
          // never shows an empty gap.
          if (string.IsNullOrWhiteSpace(shortcut))
            shortcut = Strings.DotCoverOptions_ContinuousTesting_TriggerOnAction_NotAssigned;
          this.AddFakeDisabledCheckbox(lifetime, isChecked: true,
            RichTextFromSimpleMarkdown.Convert(string.Format(Strings.DotCoverOptions_ContinuousTesting_TriggerOnAction_WithShortcut, shortcut))
              .GetBeRichText());
          using (Indent())
          {
            // The resource string takes the action id as its first format argument and the menu
            // text as its second, so the argument order must match its placeholders.
            var vs = string.Format(
              Strings.DotCoverOptions_ContinuousTesting_OnDemand_VsDescription,
              shortcutHelper.ExplicitActionId,shortcutHelper.ChangeShortcutMenu);
            AddRichText(RichTextFromSimpleMarkdown.Convert(vs));
          }
        }
        else
        {
          var controls = string.IsNullOrWhiteSpace(shortcut)
            ? new BeControl[]
            {
              RichTextFromSimpleMarkdown.Convert(Strings.DotCoverOptions_ContinuousTesting_TriggerOnAction_WithoutShortcut).GetBeRichText(),
              BeControls.GetLinkButton(Strings.DotCoverOptions_ContinuousTesting_TriggerOnAction_NotAssigned,
                lifetime, shortcutHelper.NavigateToEditShortcut)
            }
            : new BeControl[]
            {
              RichTextFromSimpleMarkdown.Convert(string.Format(Strings.DotCoverOptions_ContinuousTesting_TriggerOnAction_WithShortcut, shortcut))
                .GetBeRichText(),
              BeControls.GetLinkButton(Strings.DotCoverOptions_ContinuousTesting_TriggerOnAction_Edit, lifetime,
                shortcutHelper.NavigateToEditShortcut)
            };
          this.AddFakeDisabledCheckbox(lifetime, isChecked: false,
            controls);
        }
      }
      AddSpacer();

      // The first argument of each RadioOptionPoint is the string stored in settings, so changing
      // one makes existing saved values match no option.
      AddRadioOption<ContinuousTestingSettingsKey, string>(ContinuousTestingSettingsKey.BuildModeStringExpression,
        Strings.DotCoverOptions_ContinuousTesting_BuildMode_Caption, new[]
        {
          new RadioOptionPoint("TestProjects", Strings.DotCoverOptions_ContinuousTesting_BuildMode_TestProjects),
          new RadioOptionPoint("TestProjectsAndProjectsWithCoverage",
            Strings.DotCoverOptions_ContinuousTesting_BuildMode_TestProjectsAndProjectsWithCoverage),
          new RadioOptionPoint("WholeSolution",
            Strings.DotCoverOptions_ContinuousTesting_BuildMode_WholeSolution)
        });
      AddSpacer();

      AddRadioOption<ContinuousTestingSettingsKey, string>(ContinuousTestingSettingsKey.RunModeStringExpression,
        Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_Caption, new[]
        {
          new RadioOptionPoint("RunAll",
            Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_RunAll),
          new RadioOptionPoint("CoverNewAndOutdated",
            Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_CoverNewAndOutdated),
          new RadioOptionPoint("RunNewAndOutdated",
            Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_RunNewAndOutdated)
        });
      // The double indent nests this checkbox under the run-mode radio group; the predicate
      // enables it only while the stored run mode equals "RunNewAndOutdated", and renaming that
      // value at the radio point would leave the checkbox disabled.
      using (Indent())
      using (Indent())
        AddBoolOption<ContinuousTestingSettingsKey>(ContinuousTestingSettingsKey
            .CoverTestsWithoutCoverageInfoExpression,
          Strings.DotCoverOptions_ContinuousTesting_CoverAllTestsAtFirstTime_Caption)
          .BindEnable(lifetime,
            optionsSettingsSmartContext, ContinuousTestingSettingsKey.RunModeStringExpression,
            modeString => modeString == "RunNewAndOutdated");

      AddBoolOption<ContinuousTestingSettingsKey>(
        ContinuousTestingSettingsKey.HighlightContinuousTestingSessionAutomaticallyExpression,
        Strings.DotCoverOptions_ContinuousTesting_HighlightContinuousTestingSession_Caption);
      AddSpacer();

      // Shadow Copy
      AddSpacer();
      // false stores "assemblies and symbols" and true stores "by filter"; the bool is the
      // persisted value of ShadowCopyAllFilesExpression.
      var options = new[]
        {
          new RadioOptionPoint(false,
            Strings.DotCoverOptions_ContinuousTesting_ShadowCopyAllFiles_AssembliesAndSymbols),
          new RadioOptionPoint(true,
            Strings.DotCoverOptions_ContinuousTesting_ShadowCopyAllFiles_ByFiler)
        };
      AddRadioOption<ContinuousTestingSettingsKey, bool>(
        ContinuousTestingSettingsKey.ShadowCopyAllFilesExpression,
        Strings.DotCoverOptions_ContinuousTesting_ShadowCopyAllFiles_Caption, options);
      // Nested twice under the shadow-copy radio group; its enabled state is bound to the same
      // ShadowCopyAllFiles bool that the radio above writes, so it tracks which option is chosen.
      using (Indent())
      using (Indent())
        this.AddTextBox<ContinuousTestingSettingsKey>(lifetime,
            Strings.DotCoverOptions_ContinuousTesting_ShadowCopyCustomFileMask_Caption,
            ContinuousTestingSettingsKey.ShadowCopyCustomFileMaskExpression)
          .BindEnable(lifetime, optionsSettingsSmartContext,
            ContinuousTestingSettingsKey.ShadowCopyAllFilesExpression);
    }
  }
}
