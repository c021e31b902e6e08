/*
 * Builds the memory allocation options page on the shared issues page base. It adds the inspection
 * switch for allocation issues, then a debugging section with a checkbox bound to the DPA setting
 * behind IsEnabledInDebugExpr, and explanatory text and a help link beneath it.
 */
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.resources.DpaCore.ThemedIcons;
using DPA.Core.Resources;
using DPA.Core.Settings;
using JetBrains.Application.Help;
using JetBrains.Application.Settings.Calculated.Interface;
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.Options
{
    [OptionsPage(PageId, "MemoryAllocations", typeof(DpaCoreThemedIcons.MemoryAllocation),
        ParentId = "DpaOptionsPageId", Sequence = 2, HelpKeyword = DpaHelpIds.MemoryAllocationsId,
        NameResourceType = typeof(Strings), NameResourceName = nameof(Strings.MemoryAllocationTabTitle))]
    public class MemoryAllocationsOptionsPage : IdeIssuesOptionsPageBase
    {
        public const string PageId = "DpaMemoryAllocationsOptionsPageId";

        /// <summary>
        /// The shell locks and the scroll flag are only passed through to the base; the settings
        /// context comes from the same solution-aware helper the other pages use.
        /// </summary>
        public MemoryAllocationsOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
            OptionsSettingsSmartContext optionsSettingsSmartContext, IIconHost iconHost, HelpSystem helpSystem,
            ICalculatedSettingsSchema calculatedSettingsSchema, IShellLocks locks,
            bool wrapInScrollablePanel = false, ISolution solution = null)
            : base(lifetime, optionsPageContext,
                GetOptionsSettingsSmartContextForSolutionIfAvailable(optionsSettingsSmartContext,
                    optionsSettingsSmartContext.StoreOptionsTransactionContext.SettingsStore, lifetime, solution,
                    optionsSettingsSmartContext.StoreUnchangedSnapshotContext), locks, wrapInScrollablePanel)
        {
            if (solution != null)
                AddSolutionLayerIsDefaultNotification(lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

            // Passes the AllocationIssues group and the calculated settings schema to the base
            // helper that builds the inspection toggle.
            AddEnableInspections(Strings.OptionsPage_MemoryAllocations_EnableInspections,
                IssueTypeEx.AllocationIssues, lifetime, calculatedSettingsSchema);

            AddHeader(Strings.OptionsPage_MemoryAllocations_Debugging);
            AddBoolOption<DpaSettings>(DpaSettings.IsEnabledInDebugExpr, Strings.OptionsPage_EnableInDebug);
            // The indented block groups the comment text and the link under the debugging
            // checkbox.
            using (Indent())
            {
                AddCommentText(Strings.OptionsPage_EnableInDebugCommentText);
                // The link has an empty label argument and opens the product help topic for
                // debugging options.
                AddLinkButton("", Strings.LearnMore,
                    () => helpSystem.ShowProductHelp(DpaHelpIds.ProfilingOptionsDebuggingId, ""));
            }
        }
    }
}
