// Stands in for the IDE's options page built of simple controls bound to settings; the controls are kept in a list the frontend shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.DataFlow;
using JetBrains.IDE.UI.Extensions.PathActions;
using JetBrains.Util;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;

namespace JetBrains.IDE.UI.Options;

/// <summary>
/// Builds a page as a flat list of controls in the order they are added, each tagged with the
/// indent level current at that moment; Indent raises the level and disposing its result lowers it
/// again, so nested using blocks set the depth. Headers, comment text and spacers all become plain
/// labels here. Bool, int and radio options read and write their settings entry through
/// OptionsSettingsSmartContext, and the indexed string list enumerates that context's live store
/// and writes checks back through it. Several parameters, such as wrapInScrollablePanel, tooltip,
/// icon hosts and validation rules, are accepted but not used.
/// </summary>
public class BeSimpleOptionsPage
{
  private int myIndent;

  public BeSimpleOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext, OptionsSettingsSmartContext optionsSettingsSmartContext,
    bool wrapInScrollablePanel = true)
  {
    Lifetime = lifetime;
    OptionsPageContext = optionsPageContext;
    OptionsSettingsSmartContext = optionsSettingsSmartContext;
  }

  public Lifetime Lifetime { get; }

  public OptionsPageContext OptionsPageContext { get; }

  public OptionsSettingsSmartContext OptionsSettingsSmartContext { get; }

  /// <summary>
  /// The page's controls in order, each with its indent.
  /// </summary>
  public List<(int Indent, BeControl Control)> Controls { get; } = new();

  public BeControl AddControl(BeControl control)
  {
    Controls.Add((myIndent, control));
    return control;
  }

  /// <summary>
  /// The row's height is not modelled.
  /// </summary>
  public BeControl AddControl(BeControl control, bool rowUseRemainingSpace) => AddControl(control);

  public BeControl AddText(string text) => AddControl(new BeLabel(text));

  public BeControl AddHeader(string text) => AddControl(new BeLabel(text));

  public BeControl AddCommentText(string text) => AddControl(new BeLabel(text));

  public BeControl AddRichText(RichText text) => AddControl(text.GetBeRichText());

  public BeControl AddSpacer() => AddControl(new BeLabel(""));

  public BeControl AddLinkButton(string id, string text, System.Action onClick) => AddControl(BeControls.GetLinkButton(text, Lifetime, onClick));

  /// <summary>
  /// Words the options search finds this page by.
  /// </summary>
  public List<string> Keywords { get; } = new();

  public void AddKeyword(params string[] keywords) => Keywords.AddRange(keywords);

  public BeFolderChooser AddFolderChooserOption(IProperty<string> folder, FileSystemPath initialFolder, FileSystemPath basePath,
    IconHostBase iconHost, ICommonFileDialogs dialogs, object? tooltip, string text,
    (BeSimplePathValidationRules Rule, ValidationStates State)[] rules, Func<FileSystemPath, (string, ValidationStates)> validate) =>
    (BeFolderChooser) AddControl(new BeFolderChooser(text, folder, validate));

  /// <summary>
  /// The frontend's OK: the page writes what the user changed; false keeps the dialog open.
  /// </summary>
  public virtual bool OnOk() => true;

  public IDisposable Indent()
  {
    myIndent++;
    return new Unindent(this);
  }

  public BeSettingControl<bool> AddBoolOption<TKey>(Expression<Func<TKey, bool>> option, string text) =>
    (BeSettingControl<bool>) AddControl(new BeSettingControl<bool>(text, OptionsSettingsSmartContext, option, null));

  /// <summary>The smallest value allowed is not modelled.</summary>
  public BeSettingControl<int> AddIntOption<TKey>(Expression<Func<TKey, int>> option, string text, string? suffix, int minValue) =>
    (BeSettingControl<int>) AddControl(new BeSettingControl<int>(text, OptionsSettingsSmartContext, option, null));

  public BeSettingControl<TValue> AddRadioOption<TKey, TValue>(Expression<Func<TKey, TValue>> option, string caption, params RadioOptionPoint[] points) =>
    (BeSettingControl<TValue>) AddControl(new BeSettingControl<TValue>(caption, OptionsSettingsSmartContext, option, points));

  protected static BeControl GetStringListWithCheckBoxes(Func<IEnumerable<KeyValuePair<string, bool>>> getValues, Action<string, bool> setValue,
    Action<string> removeValue, string header, string emptyStateAddButtonText, string id, IIconHost iconHost, IDialogHost dialogHost,
    IWindowBranding windowBranding, Action<IReadOnlyList<StringListItem>, StringListItem?> addOrEdit,
    Func<IReadOnlyList<StringListItem>, string> removalConfirmation) =>
    new BeStringList(header, getValues, setValue, removeValue, addOrEdit);

  protected static BeControl GetEditDialog<T>(Lifetime lifetime, Func<Lifetime, string?, T> createData, Func<Lifetime, T, BeControl> createControl,
    Action<T> onOk, string title, string? initialValue)
  {
    var data = createData(lifetime, initialValue);
    return new BeDialog(title, createControl(lifetime, data), () => onOk(data));
  }

  /// <summary>
  /// The list of an indexed setting's strings with their check boxes: checking, adding and editing write the setting;
  /// the page presents each item (icon and text) and opens its own dialog to add or edit one.
  /// </summary>
  protected BeStringList GetStringListWithCheckBoxes<TKey>(Expression<Func<TKey, IIndexedEntry<string, bool>>> entry, string header,
    string emptyStateAddButtonText, string description, IIconHost iconHost, IDialogHost dialogHost, IWindowBranding windowBranding,
    Action<IList<CheckedItemPresenter>, CheckedItemPresenter?> addOrEditClicked, Func<string, (IconId, RichTextModel)> presentItem)
  {
    var settings = (IContextBoundSettingsStoreLive) OptionsSettingsSmartContext.StoreOptionsTransactionContext;
    var indexed = settings.Schema.GetIndexedEntry(entry);
    CheckedItemPresenter? Presenter(StringListItem? item) => item == null ? null : new CheckedItemPresenter(item.List, item.Value, item.Checked);
    return new BeStringList(header, () => settings.EnumIndexedValues(indexed).Select(pair => new KeyValuePair<string, bool>((string) pair.Key, (bool) pair.Value)),
      (value, isChecked) => OptionsSettingsSmartContext.SetIndexedValue(entry, value, isChecked),
      value => throw new NotSupportedException("The settings stand-in keeps every index it was given"),
      (items, selected) => addOrEditClicked(items.Select(Presenter).ToList()!, Presenter(selected))) { Present = presentItem };
  }

  protected BeStringList GetStringListWithCheckBoxes<TKey>(Expression<Func<TKey, IIndexedEntry<string, bool>>> entry, string header,
    string emptyStateAddButtonText, string description, IIconHost iconHost, IDialogHost dialogHost, IWindowBranding windowBranding,
    Action<IList<CheckedItemPresenter>, CheckedItemPresenter?> addOrEdit, Converter<string, (IconId?, RichTextModel)> presentFilterValue) =>
    GetStringListWithCheckBoxes(entry, header, emptyStateAddButtonText, description, iconHost, dialogHost, windowBranding, addOrEditClicked: addOrEdit,
      presentItem: value => presentFilterValue(value)!);

  protected static void ApplyNewValue(IList<CheckedItemPresenter> items, CheckedItemPresenter? selectedItem, string value)
  {
    var list = selectedItem?.List ?? items.FirstOrDefault()?.List;
    if (list == null) return;
    if (selectedItem != null && selectedItem.Value != value) list.RemoveValue(selectedItem.Value);
    list.SetValue(value, selectedItem?.Checked ?? true);
  }

  /// <summary>A text of parts; their colors are not modelled.</summary>
  protected static RichTextModel GetColoredRichTextModel(IEnumerable<(string Text, ColorId? Color)> parts) =>
    new(parts.Select(part => new RichStringModel(part.Text)).ToList());

  /// <summary>
  /// Replaces the selected item's value with the new one, or adds it when nothing is selected.
  /// </summary>
  protected static void ApplyNewValue(IReadOnlyList<StringListItem> items, StringListItem? selectedItem, string value)
  {
    var list = items.FirstOrDefault()?.List;
    if (list == null) return;
    if (selectedItem != null && selectedItem.Value != value) list.RemoveValue(selectedItem.Value);
    list.SetValue(value, selectedItem?.Checked ?? true);
  }

  protected static void AddSolutionLayerIsDefaultNotification(BeSimpleOptionsPage page, Lifetime lifetime, IIconHost iconHost, HelpSystem helpSystem,
    bool showHelpLink) => page.AddText("Settings are saved to the solution layer by default.");

  protected void AddSolutionLayerIsDefaultNotification(Lifetime lifetime, IIconHost iconHost, HelpSystem helpSystem, bool showHelpLink) =>
    AddSolutionLayerIsDefaultNotification(this, lifetime, iconHost, helpSystem, showHelpLink);

  protected static OptionsSettingsSmartContext GetOptionsSettingsSmartContextForSolutionIfAvailable(OptionsSettingsSmartContext context,
    ISettingsStore settingsStore, Lifetime lifetime, ISolution? solution, IContextBoundSettingsStore snapshot) => context;

  private sealed class Unindent : IDisposable
  {
    private readonly BeSimpleOptionsPage myPage;

    public Unindent(BeSimpleOptionsPage page) => myPage = page;

    public void Dispose() => myPage.myIndent--;
  }
}
