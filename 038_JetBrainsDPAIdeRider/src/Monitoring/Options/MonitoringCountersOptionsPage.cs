/*
 * Builds a settings page for monitoring counters. The page has a tinted warning banner, a help
 * link, two checkable lists (counter providers and metric providers) and three integer options.
 * Both lists open an add/edit dialog through the stored dialog host. The counter-provider dialog
 * also edits a GUID, kept in a separate indexed setting keyed by the provider name. Confirming a
 * dialog first updates the list entry and, for counter providers, then writes that name's GUID
 * entry.
 */
using System;
using System.Collections.Generic;
using DPA.Monitoring.Resources;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Help;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Icons.CommonThemedIcons;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.Localization;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core.Options;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.IDE.UI.Extensions.Validation;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;
using JetBrains.Util;
using static JetBrains.IDE.UI.Extensions.BeControls;
using CoreStrings = DPA.Core.Resources.Strings;

namespace JetBrains.DPA.Ide.Rider.Monitoring.Options;

/// <summary>
/// Registers the page under the parent page "MonitoringOptionsPageId" with sequence 7, using the
/// filter icon and a localized title.
/// </summary>
[OptionsPage(PageId, "MonitoringCounters", typeof(CommonThemedIcons.Filter), ParentId = "MonitoringOptionsPageId", HelpKeyword = HelpId.Counters, Sequence = 7, NameResourceType = typeof(Strings), NameResourceName = "OptionsPage_Counters")]
public class MonitoringCountersOptionsPage : BeSimpleOptionsPage
{
  /// <summary>
  /// Identifier that the attribute above uses to register this page.
  /// </summary>
  public const string PageId = "MonitoringCountersPageId";
  /// <summary>
  /// Kept because the list edit callbacks run after construction and need the host to open their
  /// dialogs.
  /// </summary>
  private readonly IDialogHost myDialogHost;

  /// <summary>
  /// The base page receives a settings context built from the passed context, its settings store,
  /// the lifetime, the optional solution and the unchanged snapshot, so every option below reads
  /// and writes through that context.
  /// </summary>
  public MonitoringCountersOptionsPage(
    Lifetime lifetime,
    OptionsDialog.OptionsPageContext optionsPageContext,
    OptionsSettingsSmartContext optionsSettingsSmartContext,
    IDialogHost dialogHost,
    IIconHost iconHost,
    IWindowBranding windowBranding,
    HelpSystem helpSystem,
    [CanBeNull] ISolution? solution = null)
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
    // The solution-layer notification appears only when a solution is supplied, and its last
    // argument is the negation of the Rider flag.
    if (solution is not null)
      AddSolutionLayerIsDefaultNotification(this, lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

    myDialogHost = dialogHost;

    AddHeader(Strings.OptionsPage_Counters);

    // Banner row: a fixed-size info icon beside a stretching warning label, with both the label
    // grid and the outer grid tinted in the notification color for the page lifetime.
    AddControl(
      ((BeControl)GetGrid(GridOrientation.Horizontal)
          .AddElement(
            GetBeIcon(CommonThemedIcons.Info.Id, iconHost).WithMargin(BeMargins.CheckBoxMargin).InGrid(GridOrientation.Vertical, BeSizingType.Fixed),
            sizing: BeSizingType.Fixed,
            aligning: BeAlignment.Stretch)
          .AddElement(
            GetAutoGrid(GridOrientation.Vertical, CoreStrings.MonitoringOptionsPage_CollectingCounters_Warning.GetBeLabel()).WithColor(Colors.NotificationColor, lifetime),
            sizing: BeSizingType.Stretch,
            aligning: BeAlignment.Stretch))
        .WithMargin(BeMargins.Create(5, 5, 5, 5))
        .WithColor(Colors.NotificationColor, lifetime));

    AddLinkButton("CountersDoc", Strings.OptionsPage_LearnMore, () => helpSystem.ShowProductHelp(HelpId.CountersDoc));

    // Counter providers use the GUID-aware editor, so adding or editing one can also set its
    // provider GUID.
    var counterProvidersList =
      GetStringListWithCheckBoxes<MonitoringSettings>(MonitoringSettings.CountersExpr,
        Strings.OptionsPage_CounterProviders,
        Strings.OptionsPage_AddCounterProvider,
        "",
        iconHost,
        dialogHost,
        windowBranding,
        AddOrEditStringAndProviderGuidValue,
        presentFilterValue: PresentFilterValue);

    // Metric providers use the plain string editor and store only the name.
    var metricProvidersList =
      GetStringListWithCheckBoxes<MonitoringSettings>(MonitoringSettings.MetricsExpr,
        Strings.OptionsPage_MetricProviders,
        Strings.OptionsPage_AddMetricProvider,
        "",
        iconHost,
        dialogHost,
        windowBranding,
        AddOrEditStringValue,
        presentFilterValue: PresentFilterValue);

    // Each list takes fixed sizing inside one extra grid, matching the existing scrolling note.
    AddControl((BeControl)GetEmptyGrid()
      .AddElement(counterProvidersList, sizing: BeSizingType.Fixed, aligning: BeAlignment.Stretch)
      .AddElement(metricProvidersList, sizing: BeSizingType.Fixed, aligning: BeAlignment.Stretch)); // Additional grid layer needed for correct work of scrolling
    // The refresh interval is labelled in seconds, while the two limits below have no unit label.
    AddIntOption<MonitoringSettings>(MonitoringSettings.CountersRefreshIntervalExpr, Strings.OptionsPage_RefreshInterval, Strings.OptionsPage_Seconds, 1);
    AddIntOption<MonitoringSettings>(MonitoringSettings.MaxTimeSeriesExpr, Strings.Settings_MaxTimeSeries_Description, null, 1);
    AddIntOption<MonitoringSettings>(MonitoringSettings.MaxHistogramsExpr, Strings.Settings_MaxHistograms_Description, null, 1);
  }

  /// <summary>
  /// Shows each list entry with no icon and its raw text as rich text.
  /// </summary>
  private static (IconId? Icon, RichTextModel Text) PresentFilterValue(string value) =>
    (null, new RichText(value).ToModelRichText());

  /// <summary>
  /// A null selected item means add mode: the title is Add and the text box starts empty; otherwise
  /// the title is Edit and it starts with the selected value.
  /// </summary>
  private void AddOrEditStringValue(
    IList<CheckedItemPresenter> items,
    CheckedItemPresenter? selectedItem)
  {
    myDialogHost.Show(
      lt =>
      {
        // The property factory ignores its value argument and seeds only from the selected item.
        return GetEditDialog(
          lt,
          (_, value) => new Property<string>("CounterProviderProperty", selectedItem?.Value ?? string.Empty),
          GetMetricsProviderAddOrEditDialogContent,
          data =>
          {
            // Confirming passes the edited text back to the list, replacing the selected item or
            // adding a new one.
            ApplyNewValue(
              items,
              selectedItem,
              data.Value);
          },
          selectedItem == null ? Strings.OptionsPage_Add : Strings.OptionsPage_Edit,
          selectedItem?.Value);
      });
  }

  /// <summary>
  /// Same add/edit flow as the plain editor, but the dialog edits a name and a GUID together as one
  /// record.
  /// </summary>
  private void AddOrEditStringAndProviderGuidValue(
  IList<CheckedItemPresenter> items,
  CheckedItemPresenter? selectedItem)
  {
    myDialogHost.Show(
      lt =>
      {
        return GetEditDialog(
          lt,
          (_, value) =>
          {
            var guidsEntry = OptionsSettingsSmartContext
              .Schema
              .GetIndexedEntry<MonitoringSettings, string, Guid>(MonitoringSettings.CounterProvidersGuidsExpr);
            // The GUID is looked up in the indexed setting keyed by the factory's value argument.
            // If that argument is null, no lookup happens and the GUID starts as null.
            var guid = value != null ? OptionsSettingsSmartContext.GetIndexedValue(guidsEntry, value) : null;
            return new Property<CountersProviderInfo>(
              "CounterProviderProperty",
              new CountersProviderInfo(selectedItem?.Value ?? string.Empty, (Guid?)guid));
          },
          GetCounterProviderAddOrEditDialogContent,
          data =>
          {
            // The list entry is applied before the GUID is stored, and the GUID goes under the new
            // name. A null Guid from unparseable text is written as null.
            ApplyNewValue(items, selectedItem, data.Value.Name);
            var guidsEntry = OptionsSettingsSmartContext
              .Schema.GetIndexedEntry<MonitoringSettings, string, Guid>(MonitoringSettings.CounterProvidersGuidsExpr);
            OptionsSettingsSmartContext.SetIndexedValue(guidsEntry, data.Value.Name, null, data.Value.Guid);
          },
          selectedItem == null ? Strings.OptionsPage_Add : Strings.OptionsPage_Edit,
          selectedItem?.Value);
      });
  }

  /// <summary>
  /// Immutable pair edited through with-expressions, so each text box change produces a new record
  /// in the dialog property.
  /// </summary>
  private record CountersProviderInfo([CanBeNull] string Name, [CanBeNull] Guid? Guid);

  private static BeControl GetCounterProviderAddOrEditDialogContent(Lifetime lifetime, IProperty<CountersProviderInfo> data)
  {
    // Both text boxes bind two-way to one field of the record and rebuild the record on commit. A
    // null GUID renders as an empty string, and text that does not parse becomes a null GUID.
    // Warnings appear for an empty name, and for GUID text that is unparseable or all zeros.
    return GetEmptyGrid()
      .AddElement(BeControls.BeLabel(Strings.OptionsPage_ProviderConfiguration, isPlainText: false), sizing: BeSizingType.Fixed, aligning: BeAlignment.Stretch)
      .AddElement(
        data.SelectTwoWay(
              lifetime,
              x => x.Name,
              name => data.Value with { Name = name })
          .GetBeTextBox(
            lifetime,
            immediate: false,
            validationStyle: ValidationStyle.UnderliningAndMessage,
            invalidValuePropagation: BeInvalidValuePropagation.ValueAndAppearance)
          .WithValidationRule(
            lifetime, StringUtil.IsNotEmpty, Strings.OptionsPage_Validation_ValueShouldNotBeEmpty, ValidationStates.Warning),
        sizing: BeSizingType.Fixed, aligning: BeAlignment.Stretch)
      .AddElement(BeControls.BeLabel(Strings.OptionsPage_ProviderGuid, isPlainText: false), sizing: BeSizingType.Fixed, aligning: BeAlignment.Stretch)
      .AddElement(
        data.SelectTwoWay(
              lifetime,
              x => x.Guid.ToString(),
              guidStr => data.Value with { Guid = Guid.TryParse(guidStr, out var guid) ? guid : null })
          .GetBeTextBox(
            lifetime,
            immediate: false,
            validationStyle: ValidationStyle.UnderliningAndMessage,
            invalidValuePropagation: BeInvalidValuePropagation.ValueAndAppearance)
          .WithValidationRule(
            lifetime, guidStr => Guid.TryParse(guidStr, out var guid) && guid != Guid.Empty, Strings.OptionsPage_Validation_ValueShouldBeValidNonEmptyGUID, ValidationStates.Warning),
        sizing: BeSizingType.Fixed, aligning: BeAlignment.Stretch);
  }

  /// <summary>
  /// Metric providers get a single text box with no validation rule, so an empty value is not
  /// flagged here.
  /// </summary>
  private static BeControl GetMetricsProviderAddOrEditDialogContent(Lifetime lifetime, IProperty<string> data)
  {
    return GetEmptyGrid()
      .AddElement(
        data.GetBeTextBox(lifetime,
          immediate: false,
          validationStyle: ValidationStyle.UnderliningAndMessage,
          invalidValuePropagation: BeInvalidValuePropagation.ValueAndAppearance),
        sizing: BeSizingType.Fixed,
        aligning: BeAlignment.Stretch);
  }
}
