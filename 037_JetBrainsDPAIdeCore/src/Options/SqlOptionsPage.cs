/*
 * Builds the database options page on the shared issues page base. It adds an inspection switch
 * for SQL issues, then an auto-disable section with a checkbox bound to the setting behind
 * IsSqlAutoDisableExpr, explanatory text and a link. Its structure mirrors the memory allocation
 * page; only the issue group, the setting and the link target differ.
 */
using System;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.resources.DpaCore.ThemedIcons;
using DPA.Core.Resources;
using DPA.Core.Settings;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.Application.Zones;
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
    /// <summary>
    /// Sequence 3 follows the memory allocation page, and the Database caption comes from
    /// SqlTabTitle.
    /// </summary>
    [OptionsPage(PageId, "Database", typeof(DpaCoreThemedIcons.Sql),
        ParentId = "DpaOptionsPageId", Sequence = 3, HelpKeyword = DpaHelpIds.SqlId,
        NameResourceType = typeof(Strings), NameResourceName = nameof(Strings.SqlTabTitle))]
    public class SqlOptionsPage : IdeIssuesOptionsPageBase
    {
        public const string PageId = "DpaSqlOptionsPageId";

        public SqlOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
            OptionsSettingsSmartContext optionsSettingsSmartContext, IIconHost iconHost, HelpSystem helpSystem,
            ICalculatedSettingsSchema calculatedSettingsSchema, IShellLocks locks,
            bool wrapInScrollablePanel = false, ISolution solution = null)
            : base(lifetime, optionsPageContext,
                GetOptionsSettingsSmartContextForSolutionIfAvailable(optionsSettingsSmartContext,
                    optionsSettingsSmartContext.StoreOptionsTransactionContext.SettingsStore, lifetime, solution,
                    optionsSettingsSmartContext.StoreUnchangedSnapshotContext), locks, wrapInScrollablePanel)
        {
            // As on the other issue pages, the solution-layer notice appears only when a solution
            // is present, and its last argument is true outside Rider.
            if (solution != null)
                AddSolutionLayerIsDefaultNotification(lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);

            // SqlIssues selects which issue types this page's inspection toggle covers.
            AddEnableInspections(Strings.OptionsPage_Sql_EnableInspections, IssueTypeEx.SqlIssues,
                lifetime, calculatedSettingsSchema);
            
            AddHeader(Strings.OptionsPage_Sql_AutoDisable);
            AddBoolOption<DpaSettings>(DpaSettings.IsSqlAutoDisableExpr, Strings.OptionsPage_SqlAutoDisable);
            using (Indent())
            {
                AddCommentText(Strings.OptionsPage_SqlForceEnableCommentText);
                // Unlike the memory allocation page, this link opens a fixed external web address
                // rather than a product help topic.
                AddLinkButton("", Strings.LearnMore,
                    () => OpensUriEx.Open(new Uri(@"https://issues.example/issue/RIDER-89688")));
            }
        }
    }
}
