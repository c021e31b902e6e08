/*
 * Builds the Filtering options page: two checkbox lists of include and exclude filter strings,
 * each edited through a shared dialog. A filter is stored as one settings string.
 * PresentFilterValue splits it on ';' into process, module, class and method parts to pick an icon
 * and a labelled caption. CreateEditFilterDialogData parses the string into the dialog's four
 * fields, and the dialog's apply callback serializes them back. The include and exclude handlers
 * differ only in the flag passed to the dialog content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing.Impl;
using DPA.Core.resources.DpaCore.ThemedIcons;
using DPA.Core.Resources;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Actions.ActionManager;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Icons.CommonThemedIcons;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.UI.Validation;
using JetBrains.Application.UI.Validation.UIElements;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Components;
using JetBrains.IDE.UI.Controls;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Resources;
using JetBrains.ReSharper.Psi.Resources;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.ActionSystem.ActionsRevised.Custom;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;
using JetBrains.Util;
using OperatingSystem = JetBrains.Util.OperatingSystem;
using Strings = DPA.Core.Resources.Strings;

namespace JetBrains.DPA.Ide.Core.Options
{
    /// <summary>
    /// Sequence 1 places this page first under the DPA options parent; the memory allocation,
    /// database and internal pages use 2, 3 and 5.
    /// </summary>
    [OptionsPage(PageId, "Filtering", typeof(CommonThemedIcons.Filter),
        ParentId = "DpaOptionsPageId", HelpKeyword = DpaHelpIds.FilteringId, Sequence = 1,
        NameResourceType = typeof(Strings), NameResourceName = nameof(Strings.FilteringOptionPageTitle))]
    public class IdeDpaFilteringOptionsPage : BeSimpleOptionsPage
    {
        public const string PageId = "IdeDpaFilteringPageId";

        private readonly IDialogHost myDialogHost;

        /// <summary>
        /// Null when no solution scope or completion source exists; it is passed unchanged to every
        /// filter dialog.
        /// </summary>
        private readonly IReadOnlyCollection<string> myLaunchedProcesses;

        public IdeDpaFilteringOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext, OptionsSettingsSmartContext optionsSettingsSmartContext, IDialogHost dialogHost, IIconHost iconHost, IWindowBranding windowBranding, HelpSystem helpSystem,
            [CanBeNull] SolutionScopeComponent solutionScope = null, [CanBeNull] ISolution solution = null)
            : base(lifetime, optionsPageContext, GetOptionsSettingsSmartContextForSolutionIfAvailable(optionsSettingsSmartContext, optionsSettingsSmartContext.StoreOptionsTransactionContext.SettingsStore, lifetime, solution, optionsSettingsSmartContext.StoreUnchangedSnapshotContext))
        {
            // The solution-layer notice is shown only when a solution is present, and its last
            // argument is true outside Rider.
            if (solution != null)
                AddSolutionLayerIsDefaultNotification(lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

            myDialogHost = dialogHost;

            this.myLaunchedProcesses = solutionScope?.CompletionSource?.LaunchedProcesses;

            var includeFilters = GetStringListWithCheckBoxes<DpaSettings>(
                DpaSettings.IncludeFiltersExpr,
                Strings.FilteringOptionsPage_AnalyzeCodeOnlyIn,
                Strings.FilteringOptionsPage_AddProcessModuleClassMethod,
                Strings.FilteringOptionsPage_ByDefaultTheEntireSolutionIsAnalyzed,
                iconHost,
                dialogHost,
                windowBranding,
                addOrEditClicked: AddOrEditIncludeFilterValue,
                presentItem: PresentFilterValue);

            // Same shape as the include list, but a single space is passed where the include list
            // passes its explanatory text.
            var excludeFilters = GetStringListWithCheckBoxes<DpaSettings>(
                DpaSettings.ExcludeFiltersExpr,
                Strings.FilteringOptionsPage_DontAnalyzeCodeIn,
                Strings.FilteringOptionsPage_AddProcessModuleClassMethod,
                " ",
                iconHost,
                dialogHost,
                windowBranding,
                addOrEditClicked: AddOrEditExcludeFilterValue,
                presentItem: PresentFilterValue);
            
            AddHeader(Strings.FilteringOptionsPage_FiltersHeader);
            using (Indent())
            {
                AddCommentText(Strings.FilteringOptionsPage_UseFilters);
                // Relative sizing lets the two lists share the row width, and their mirrored
                // margins keep a gap between them.
                AddControl(BeControls.GetGrid(GridOrientation.Horizontal,
                    (includeFilters.WithMargin(BeMargins.Create(0, 8, 6, 0)), BeSizingType.Relative),
                    (excludeFilters.WithMargin(BeMargins.Create(6, 8, 0, 0)), BeSizingType.Relative)));
            }
        }

        /// <summary>
        /// Maps a filter string to an icon and caption by finding the most specific part that is
        /// not a wildcard, checking from the method end. For example, "p;m;*;*" has method and
        /// class as "*" but a named module, so it gets the assembly icon, the module label with m,
        /// and then the process suffix with p.
        /// </summary>
        private static (IconId, RichTextModel) PresentFilterValue(string value)
        {
            var splitValue = value.Split(';');
            // Any value that does not split into exactly four parts is shown as raw text with no
            // icon.
            if (splitValue.Length != 4)
                return (null, new RichText(value).ToModelRichText());

            // Four wildcards mean the filter matches everything, so it gets the assembly icon and
            // a fixed caption.
            if (splitValue[3] == "*" && splitValue[2] == "*" && splitValue[1] == "*" && splitValue[0] == "*")
            {
                return (ProjectModelThemedIcons.Assembly.Id,
                    new RichText(Strings.FilteringOptionsPage_Everything).ToModelRichText());
            }
            
            // Only the process is named, so the caption is the process label followed by the
            // process name.
            if (splitValue[3] == "*" && splitValue[2] == "*" && splitValue[1] == "*")
            {
                return (DpaCoreThemedIcons.Process.Id,
                    GetColoredRichTextModel(new[]
                    {
                        (Strings.FilteringOptionsPage_Process + " ", ColorId.AmbientFontColor),
                        (splitValue[0], default(ColorId?))
                    }));
            }

            // A "*" process adds no suffix, so "*;m;*;*" reads as just the module label and m.
            var processNameRichText = splitValue[0] == "*"
                ? EmptyArray<(string, ColorId?)>.Instance
                : new[]
                {
                    (" " + Strings.FilteringOptionsPage_OfProcess + " ",
                        ColorId.AmbientFontColor),
                    (splitValue[0], default(ColorId?))
                };


            if (splitValue[3] == "*" && splitValue[2] == "*")
            {
                return (ProjectModelThemedIcons.Assembly.Id,
                    GetColoredRichTextModel((new[]
                    {
                        (Strings.FilteringOptionsPage_Module + " ", ColorId.AmbientFontColor),
                        (splitValue[1], default(ColorId?))
                    }).Concat(processNameRichText)));
            }

            var moduleNameRichText = splitValue[1] == "*"
                ? EmptyArray<(string, ColorId?)>.Instance
                : new[]
                {
                    (" " + Strings.FilteringOptionsPage_FromModule + " ", ColorId.AmbientFontColor),
                    (splitValue[1], default(ColorId?))
                };


            // Only the method is a wildcard here, so a class caption is built, with the module and
            // process suffixes appended.
            if (splitValue[3] == "*")
            {
                return (PsiSymbolsThemedIcons.Class.Id,
                    GetColoredRichTextModel((new[]
                    {
                        (Strings.FilteringOptionsPage_Class + " ", ColorId.AmbientFontColor),
                        (splitValue[2], default(ColorId?))
                    }).Concat(moduleNameRichText).Concat(processNameRichText)));
            }

            var className = splitValue[2] == "*"
                ? EmptyArray<(string, ColorId?)>.Instance
                : new[]
                {
                    (" " + Strings.FilteringOptionsPage_FromClass + " ", ColorId.AmbientFontColor),
                    (splitValue[2], default(ColorId?))
                };

            // A method caption chains every named outer part. For example, "p;*;c;f" gives the
            // method label with f, the class suffix with c, no module suffix, and then the process
            // suffix with p.
            return (PsiSymbolsThemedIcons.Method.Id,
                GetColoredRichTextModel((new[]
                {
                    (Strings.FilteringOptionsPage_Metod + " ", ColorId.AmbientFontColor),
                    (splitValue[3], default(ColorId?))
                }).Concat(className).Concat(moduleNameRichText)
                    .Concat(processNameRichText)));
        }

        private void AddOrEditIncludeFilterValue(IList<CheckedItemPresenter> items, CheckedItemPresenter selectedItem)
        {
            AddOrEditFilterValue(items, selectedItem, true);
        }

        private void AddOrEditExcludeFilterValue(IList<CheckedItemPresenter> items, CheckedItemPresenter selectedItem)
        {
            AddOrEditFilterValue(items, selectedItem, false);
        }

        /// <summary>
        /// Opens the edit dialog seeded with the selected item's value, or with null when adding;
        /// the title follows the same choice.
        /// </summary>
        private void AddOrEditFilterValue(IList<CheckedItemPresenter> items, CheckedItemPresenter selectedItem,
            bool isIncludeFilter)
        {
            myDialogHost.Show(lt => GetEditDialog(lt,
                CreateEditFilterDialogData,
                (lifetime, data) => EditFilterDialogs.GetFilterDialogContent(lifetime, isIncludeFilter, data, myLaunchedProcesses),
                dataContext =>
                {
                    // On apply, the four dialog fields become an IssueFilter, which is serialized
                    // back to a settings string and written through ApplyNewValue with the
                    // selected item, which is null for a new entry.
                    var filter = new IssueFilter(dataContext.ProcessName.Value, dataContext.ModuleName.Value,
                        dataContext.ClassName.Value, dataContext.MethodName.Value);
                    ApplyNewValue(items, selectedItem, IssueFilterSettingsStringParser.ToSettingsString(filter));
                },
                selectedItem == null ? Strings.FilteringOptionsPage_AddFilter : Strings.FilteringOptionsPage_EditFilter,
                selectedItem?.Value));
        }

        /// <summary>
        /// Returns dialog data with empty fields when the value does not parse; otherwise copies
        /// the four parsed parts, with the filter's namespace and type going into the class field.
        /// </summary>
        internal static EditFilterDialogData CreateEditFilterDialogData(Lifetime lifetime, string value)
        {
            var dataContext = new EditFilterDialogData(lifetime);
            if (!IssueFilterSettingsStringParser.TryParse(value, out var filter))
                return dataContext;

            dataContext.ProcessName.Value = filter.ProcessName;
            dataContext.ModuleName.Value = filter.ModuleName;
            dataContext.ClassName.Value = filter.NamespaceAndType;
            dataContext.MethodName.Value = filter.MethodName;
            return dataContext;
        }
    }
}
