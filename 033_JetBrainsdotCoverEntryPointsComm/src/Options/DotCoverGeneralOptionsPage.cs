/*
 * Builds the dotCover general options page. Which controls appear depends on the host reported by
 * DotCoverOptionsPageContext. The status-bar checkbox appears only in Visual Studio. The NGen
 * checkbox with its description always appears. The tool-window activation radio group appears in
 * Rider or Visual Studio. The private AddBoolOption overload adds a spacer, the checkbox and an
 * indented description rendered from simple markdown.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.dotCover.Model.Interface.Presentation;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Resources;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Util.RichText;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  [DotCoverStandaloneCompatibleOptionsPage(
    PageId,
    typeof(DotCoverThemedIcons.OptionsGeneral),
    ParentId = "DotCoverPageId",
    Sequence = 0,
    HelpKeyword = HelpId.DotCover_GeneralSettings,
    NameResourceType = typeof(Strings),
    NameResourceName = nameof(Strings.DotCoverOptions_General_PageTitle))]
  public class DotCoverGeneralOptionsPage : BeSimpleOptionsPage
  {
    public const string PageId = "DotCoverGeneralPageId";

    public DotCoverGeneralOptionsPage(
      Lifetime lifetime,
      DotCoverOptionsPageContext context,
      OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext)
      : base(lifetime, optionsPageContext, optionsSettingsSmartContext)
    {
      // The status-bar indicator option exists only in Visual Studio.
      if (context.IsVisualStudio)
      {
        // The explicit base call adds a plain checkbox with no description, unlike the private
        // three-argument overload below.
        base.AddBoolOption(
          GeneralSettingsKey.ShowStatusBarIndicatorExpression,
          Strings.DotCoverOptions_ContinuousTesting_ShowStatusBarIndicator_Caption);
        AddSpacer();
      }

      AddBoolOption(
        GeneralSettingsKey.UseNGenImagesExpression,
        Strings.DotCoverOptions_General_UseNGenImages,
        Strings.DotCoverOptions_General_UseNGenImages_Description);
      // In standalone, with neither flag set, the page ends after the NGen option.
      if (context.IsRider || context.IsVisualStudio)
      {
        AddSpacer();
        // The key stores a string, so each radio point's value is the
        // ToolWindowActivationModeSerializer form of the enum. Stored text must match one of these
        // three strings for a point to be selected.
        AddRadioOption(
          GeneralSettingsKey.ToolWindowActivationModeStringExpression,
          Strings.DotCoverOptions_General_ToolWindowActivationMode_Desctiption,
          new RadioOptionPoint(
            ToolWindowActivationModeSerializer.Serialize(ToolWindowActivationMode.Never),
            Strings.DotCoverOptions_General_ToolWindowActivationMode_Never),
          new RadioOptionPoint(
            ToolWindowActivationModeSerializer.Serialize(ToolWindowActivationMode.AfterFirstRun),
            Strings.DotCoverOptions_General_ToolWindowActivationMode_AfterFirstRun),
          new RadioOptionPoint(
            ToolWindowActivationModeSerializer.Serialize(ToolWindowActivationMode.AfterEachRun),
            Strings.DotCoverOptions_General_ToolWindowActivationMode_AfterEachRun));
      }
    }

    /// <summary>
    /// Adds a checkbox plus an indented explanation. The leading spacer separates it from whatever
    /// was added before.
    /// </summary>
    private void AddBoolOption(Expression<Func<GeneralSettingsKey, bool>> option, string text, string description)
    {
      AddSpacer();
      base.AddBoolOption(option, text);
      using (Indent())
        AddRichText(RichTextFromSimpleMarkdown.Convert(description));
    }
  }
}
