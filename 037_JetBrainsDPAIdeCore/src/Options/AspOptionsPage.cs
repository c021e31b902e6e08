/*
 * Options page for ASP issue analysis. It sits under the page with id DpaOptionsPageId at sequence
 * 4, with a themed icon and a help keyword. The page does its work in the constructor. The base
 * class receives a settings context built by GetOptionsSettingsSmartContextForSolutionIfAvailable
 * from the given context, its settings store, the lifetime, the optional solution and the
 * unchanged snapshot.
 */
using DPA.Core.Resources;
using DPA.Core.Settings;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Util;
using DPA.Core.Model;
using JetBrains.Application.Settings.Calculated.Interface;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.Options
{
  [OptionsPage(PageId, "Asp", typeof(global::DPA.Core.resources.DpaCore.ThemedIcons.DpaCoreThemedIcons.Asp),
    ParentId = "DpaOptionsPageId",
    NameResourceType = typeof(Strings), NameResourceName = nameof(Strings.AspTabTitle),
    Sequence = 4, HelpKeyword = HelpId.DpaAspAnalysisSettings)]
  public class AspOptionsPage : IdeIssuesOptionsPageBase
  {
    /// <summary>
    /// Public id for this page in the options tree. The attribute above registers the page under
    /// it.
    /// </summary>
    public const string PageId = "DpaAspOptionsPageId";

    // Made as its sibling pages are, with one switch per ASP.NET issue type.
    public AspOptionsPage(Lifetime lifetime, OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, IIconHost iconHost, HelpSystem helpSystem,
      ICalculatedSettingsSchema calculatedSettingsSchema, IShellLocks locks,
      bool wrapInScrollablePanel = false, ISolution solution = null)
      : base(lifetime, optionsPageContext,
        GetOptionsSettingsSmartContextForSolutionIfAvailable(optionsSettingsSmartContext,
          optionsSettingsSmartContext.StoreOptionsTransactionContext.SettingsStore, lifetime, solution,
          optionsSettingsSmartContext.StoreUnchangedSnapshotContext), locks, wrapInScrollablePanel)
    {
      // The solution-layer notification is added only when a solution is passed in. Its last
      // argument is true outside Rider.
      if (solution != null)
        AddSolutionLayerIsDefaultNotification(lifetime, iconHost, helpSystem, !optionsPageContext.IsRider);
      // Adds the enable-inspections controls for ASP issue types, titled with the same resource
      // string as the page name.
      AddEnableInspections(Strings.AspTabTitle, IssueTypeEx.AspIssues, lifetime, calculatedSettingsSchema);
    }
  }
}
