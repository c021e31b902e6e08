/*
 * Adds an internal DPA options page with one checkbox bound to the setting behind
 * IsShowProcessingEnabledExpr. The zone marker on IInternalVisibilityZone limits the page to hosts
 * where that zone is active.
 */
using DPA.Core;
using DPA.Core.resources.DpaCore.ThemedIcons;
using DPA.Core.Resources;
using DPA.Core.Settings;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.Options
{
    /// <summary>
    /// HelpKeyword points at DpaHelpIds.Zero, and Sequence 5 puts the page after the filtering,
    /// memory allocation and database pages.
    /// </summary>
    [OptionsPage(PageId, "Internal", typeof(DpaCoreThemedIcons.DpaLogo),
        ParentId = "DpaOptionsPageId", Sequence = 5, HelpKeyword = DpaHelpIds.Zero,
        NameResourceType = typeof(Strings), NameResourceName = nameof(Strings.OptionsPage_Internal))]
    [ZoneMarker(typeof(IInternalVisibilityZone))]
    public class IdeInternalOptionsPage : BeSimpleOptionsPage
    {
        public const string PageId = "DpaInternalOptionsPageId";

        /// <summary>
        /// Unlike the issue pages, this page shows no solution-layer notice, although a solution
        /// still reaches the context helper used for the base call.
        /// </summary>
        public IdeInternalOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
            OptionsSettingsSmartContext optionsSettingsSmartContext, bool wrapInScrollablePanel = false,
            ISolution solution = null)
            : base(lifetime, optionsPageContext,
                GetOptionsSettingsSmartContextForSolutionIfAvailable(optionsSettingsSmartContext,
                    optionsSettingsSmartContext.StoreOptionsTransactionContext.SettingsStore, lifetime, solution,
                    optionsSettingsSmartContext.StoreUnchangedSnapshotContext), wrapInScrollablePanel)
        {
            AddBoolOption<DpaSettings>(DpaSettings.IsShowProcessingEnabledExpr, Strings.OptionsPage_IsShowProcessingEnabled);
        }
    }
}
