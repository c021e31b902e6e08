/*
 * Builds the dotCover filtering options page, with two editable lists of checkable entries:
 * assembly filters and attribute filters. Each list lives in one settings key as a single
 * serialized string. FilterEntriesSerializer turns that string into FilterEntry items and back.
 * Every add, toggle or removal re-reads the current list from settings, builds a new list and
 * writes the whole list back. The constructor lays out the page in a fixed order: header,
 * description, the assembly grid, the attribute grid, and a closing note about result filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Help;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.dotCover.Model.Interface.Filtering;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Resources;
using JetBrains.DataFlow;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Validation;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  [DotCoverStandaloneCompatibleOptionsPage(
    PageId,
    typeof(DotCoverThemedIcons.OptionsFiltering),
    ParentId = "DotCoverPageId",
    Sequence = 3.0,
    HelpKeyword = HelpId.DotCover_Options_Filtering,
    NameResourceType = typeof(Strings),
    NameResourceName = nameof(Strings.DotCoverOptions_Filtering_PageTitle))]
  public class DotCoverFilteringOptionsPage : BeSimpleOptionsPage
  {
    public const string PageId = "DotCoverFilteringPageId";
    /// <summary>
    /// Initial text of the Add dialog's box, used when there is no selected item to edit.
    /// </summary>
    private const string DefaultFilter = "*";

    /// <summary>
    /// Dialog, icon and branding hosts are kept for the list control and its add/edit dialog
    /// callback, which run after construction.
    /// </summary>
    private readonly IDialogHost myDialogHost;
    private readonly IIconHost myIconHost;
    private readonly IWindowBranding myWindowBranding;

    /// <summary>
    /// Before the base page is built, the settings context is passed through
    /// GetOptionsSettingsSmartContextForSolutionIfAvailable together with the transaction store and
    /// the unchanged snapshot, so the page reads and writes through whatever context that returns.
    /// </summary>
    public DotCoverFilteringOptionsPage(
      Lifetime lifetime,
      OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext,
      IDialogHost dialogHost,
      IIconHost iconHost,
      IWindowBranding windowBranding,
      HelpSystem helpSystem,
      ISolution solution = null)
      : base(
        lifetime,
        optionsPageContext,
        GetOptionsSettingsSmartContextForSolutionIfAvailable(
          optionsSettingsSmartContext,
          ((IContextBoundSettingsStore)optionsSettingsSmartContext.StoreOptionsTransactionContext).SettingsStore,
          lifetime,
          solution,
          optionsSettingsSmartContext.StoreUnchangedSnapshotContext))
    {
      myDialogHost = dialogHost;
      myIconHost = iconHost;
      myWindowBranding = windowBranding;

      // The solution-layer notice appears only when a solution is given; its last argument is true
      // outside Rider.
      if (solution != null)
        AddSolutionLayerIsDefaultNotification(this, lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

      AddHeader(Strings.DotCoverOptions_Filtering_RuntimeFilters_Header);
      using (Indent())
      {
        AddCommentText(Strings.DotCoverOptions_Filtering_RuntimeFilters_Description);
        AddSpacer();
        // Each list sits in a one-row vertical grid sized STAR, so the list stretches to fill the
        // space it gets.
        AddControl(BeControls.GetGrid(
            GridOrientation.Vertical,
            (CreateAssemblyFiltersControl(), BeSizingType.STAR)
          ));

        AddSpacer();
        AddControl(BeControls.GetGrid(
            GridOrientation.Vertical,
            (CreateAttributeFiltersControl(), BeSizingType.STAR)
          ));

        AddSpacer();
        AddCommentText(Strings.DotCoverOptions_Filtering_ResultFilters_Description);
      }
    }

    /// <summary>
    /// Shared factory for both lists. The three delegates supply read, upsert and remove, and the
    /// strings supply the captions, dialog texts and error text. The same dialog serves both Add
    /// and Edit.
    /// </summary>
    private BeControl CreateFilterListControl(
      Func<IEnumerable<KeyValuePair<string, bool>>> getValues,
      Action<string, bool> setValue,
      Action<string> removeValue,
      string header,
      string emptyStateAddButtonText,
      string dialogTitleAdd,
      string dialogTitleEdit,
      string dialogValueHeader,
      string dialogEmptyValueError,
      string removalConfirmationSingular,
      string removalConfirmationPlural)
    {
      return GetStringListWithCheckBoxes(
        getValues,
        setValue,
        removeValue,
        header,
        emptyStateAddButtonText,
        string.Empty,
        myIconHost,
        myDialogHost,
        myWindowBranding,
        (items, selectedItem) =>
        {
          // A null selection means the Add button was used, so the Add title is shown. Otherwise
          // the Edit title is used and the dialog is seeded with the selected value.
          var title = selectedItem == null ? dialogTitleAdd : dialogTitleEdit;
          // The dialog edits a string property whose value starts as the given text, or "*" when
          // that text is null or empty. The validation rule blocks confirming an empty value. On
          // confirm, the value goes to ApplyNewValue with the current items and selection.
          myDialogHost.Show(_ => GetEditDialog<IProperty<string>>(
            _,
            (lifetime, value) => new Property<string>("FilterDialog.Data", StringUtil.IsNullOrEmpty(value) ? DefaultFilter : value),
            (lifetime, data) => data.GetBeTextBox(lifetime)
              .WithValidationRule<BeTextBox, string>(
                lifetime,
                v => !StringUtil.IsNullOrEmpty(v),
                dialogEmptyValueError)
              .WithDescription(dialogValueHeader, lifetime)
              .InAutoGrid(GridOrientation.Vertical),
            data => ApplyNewValue(items, selectedItem, data.Value),
            title,
            selectedItem?.Value));
        },
        items => items.Count == 1 ? removalConfirmationSingular : removalConfirmationPlural);
    }

    /// <summary>
    /// Assembly list wired to the ExcludedAssembliesStringExpression key through GetAssemblyFilters
    /// and SaveAssemblyFilters.
    /// </summary>
    private BeControl CreateAssemblyFiltersControl()
    {
      return CreateFilterListControl(
        () => GetAssemblyFilters().Select(it => new KeyValuePair<string, bool>(it.Value, it.Enabled)),
        (value, enabled) =>
        {
          // Upsert that keeps the original order. Every entry whose Value equals the given value
          // (ordinal, case-sensitive ==) is replaced by a copy with the new Enabled flag. If none
          // matched, a new entry is appended at the end. For example, [A:on, B:on] with (B, off)
          // becomes [A:on, B:off], and with (C, on) becomes [A:on, B:on, C:on].
          var newEntries = new List<FilterEntry>();
          var existingEntries = GetAssemblyFilters();
          var updated = false;
          foreach (var entry in existingEntries)
          {
            if (entry.Value == value)
            {
              newEntries.Add(entry with { Enabled = enabled });
              updated = true;
            }
            else
              newEntries.Add(entry);
          }

          if (!updated)
            newEntries.Add(new FilterEntry(value, enabled));

          SaveAssemblyFilters(newEntries);
        },
        value => {
          // Removal keeps every entry except those equal to the value, so duplicates are all
          // dropped. An unknown value saves the list unchanged.
          var newEntries = new List<FilterEntry>();
          foreach (var entry in GetAssemblyFilters())
          {
            if (entry.Value != value)
              newEntries.Add(entry);
          }

          SaveAssemblyFilters(newEntries);
        },
        Strings.DotCoverOptions_Filtering_AssemblyFilters_Header,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_EmptyState_AddButtonText,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_Dialog_Title_Add,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_Dialog_Title_Edit,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_Dialog_ValueHeader,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_Dialog_EmptyValueError,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_RemovalConfirmation_Singular,
        Strings.DotCoverOptions_Filtering_AssemblyFilters_RemovalConfirmation_Plural);
    }

    /// <summary>
    /// Same wiring as the assembly list, but stored under ExcludedAttributesStringExpression, so
    /// the two lists never share entries.
    /// </summary>
    private BeControl CreateAttributeFiltersControl()
    {
      return CreateFilterListControl(
        () => GetAttributeFilters().Select(it => new KeyValuePair<string, bool>(it.Value, it.Enabled)),
        (value, enabled) =>
        {
          var newEntries = new List<FilterEntry>();
          var existingEntries = GetAttributeFilters();
          var updated = false;
          foreach (var entry in existingEntries)
          {
            if (entry.Value == value)
            {
              newEntries.Add(entry with { Enabled = enabled });
              updated = true;
            }
            else
              newEntries.Add(entry);
          }

          if (!updated)
            newEntries.Add(new FilterEntry(value, enabled));

          SaveAttributeFilters(newEntries);
        },
        value => {
          var newEntries = new List<FilterEntry>();
          foreach (var entry in GetAttributeFilters())
          {
            if (entry.Value != value)
              newEntries.Add(entry);
          }

          SaveAttributeFilters(newEntries);
        },
        Strings.DotCoverOptions_Filtering_AttributeFilters_Header,
        Strings.DotCoverOptions_Filtering_AttributeFilters_EmptyState_AddButtonText,
        Strings.DotCoverOptions_Filtering_AttributeFilters_Dialog_Title_Add,
        Strings.DotCoverOptions_Filtering_AttributeFilters_Dialog_Title_Edit,
        Strings.DotCoverOptions_Filtering_AttributeFilters_Dialog_ValueHeader,
        Strings.DotCoverOptions_Filtering_AttributeFilters_Dialog_EmptyValueError,
        Strings.DotCoverOptions_Filtering_AttributeFilters_RemovalConfirmation_Singular,
        Strings.DotCoverOptions_Filtering_AttributeFilters_RemovalConfirmation_Plural);
    }

    /// <summary>
    /// Reads the raw stored string through the page's settings context and parses it into entries.
    /// </summary>
    private IReadOnlyList<FilterEntry> GetAssemblyFilters()
    {
      var json = ((IContextBoundSettingsStore)OptionsSettingsSmartContext)
        .GetValue(FilteringSettingsKey.ExcludedAssembliesStringExpression);

      return FilterEntriesSerializer.ParseOrGetEmpty(json);
    }

    /// <summary>
    /// Overwrites the whole stored string with the serialized list. There is no merge, so anything
    /// left out of entries is lost.
    /// </summary>
    private void SaveAssemblyFilters(IReadOnlyList<FilterEntry> entries)
    {
      var json = FilterEntriesSerializer.Serialize(entries);
      ((IContextBoundSettingsStore)OptionsSettingsSmartContext).SetValue(
        FilteringSettingsKey.ExcludedAssembliesStringExpression,
        json,
        null);
    }

    /// <summary>
    /// Attribute counterpart of GetAssemblyFilters, reading the attribute key.
    /// </summary>
    private IReadOnlyList<FilterEntry> GetAttributeFilters()
    {
      var json = ((IContextBoundSettingsStore)OptionsSettingsSmartContext)
        .GetValue(FilteringSettingsKey.ExcludedAttributesStringExpression);

      return FilterEntriesSerializer.ParseOrGetEmpty(json);
    }

    /// <summary>
    /// Attribute counterpart of SaveAssemblyFilters. It replaces the entire attribute string.
    /// </summary>
    private void SaveAttributeFilters(IReadOnlyList<FilterEntry> entries)
    {
      var json = FilterEntriesSerializer.Serialize(entries);
      ((IContextBoundSettingsStore)OptionsSettingsSmartContext).SetValue(
        FilteringSettingsKey.ExcludedAttributesStringExpression,
        json,
        null);
    }
  }
}
