/*
 * Tool window that lists SQL issues and shows the selected one in a details panel. GetIssueNode
 * turns each issue into a grid node by issue type, and the shared comparer orders those nodes.
 * When a node becomes active, OnActiveNode packs its details, stack frames and either command text
 * or connection string into the data of the details control. That control is created in
 * CreateBeIssueDetails and stored in a field. OnActiveNode and GetDetailsView both dereference
 * that field, so they rely on CreateBeIssueDetails having run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DPA.Core.Actions;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Resources;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Help;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Platform.DPA.Ide.Rider.Model.UIAutomation;
using JetBrains.ProjectModel;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.TextControl;
using JetBrains.Util;
using JetBrains.Util.Extension;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.DPA.Ide.Core.DpaPresentationScope;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.Diagnostics;

namespace JetBrains.DPA.Ide.Core.Presentation {
  [UsedImplicitly]
  public class SqlIssuesToolWindow : IssuesToolWindowBase {
    /// <summary>
    /// A single static instance is shared by all windows, which works because the comparer holds no
    /// state.
    /// </summary>
    private static readonly IComparer<GridIssueNode> ourIssuesOrderComparer = new IssuesOrderComparer();
    /// <summary>
    /// Not readonly, because it is assigned in CreateBeIssueDetails rather than in the constructor.
    /// It stays null until then.
    /// </summary>
    private BeSqlIssueDetails mySqlIssueDetails;
    private readonly ModifiedRangeStorage myRangeStorage;

    /// <summary>
    /// Everything is forwarded to the base, with "Sql" as the window's identifier, the SQL
    /// context-menu action, the SQL options page id, the SQL help topic, the SQL throttling count
    /// and the static comparer. The range storage is also kept here for formatting stack frames.
    /// </summary>
    public SqlIssuesToolWindow(
      ICodebaseFilterService codebaseFilterService,
      IHighlightingSettingsService highlightingSettingsService,
      IReadyIssuesProvider issuesProvider,
      ActionGroupHost actionHost,
      IActionDefs actionDefs,
      [NotNull] BeControlsDataRuleProvider rootDataRuleProvider,
      ModifiedRangeStorage rangeStorage,
      IShellLocks locks,
      FilterByStackFrame filterByStackFrame,
      IconHostBase iconHostBase,
      IconModel wordWrapIconModel,
      PresentingProcessingStateProvider presentingProcessingStateProvider,
      BuildConfigurationInfo buildConfigurationInfo,
      HelpSystem helpSystem,
      IPresentationCollectorHost presentationCollectorHost,
      IEtwHostInstaller etwHostInstaller,
      SqlDisableDevartWarning sqlDisableDevartWarning,
      IEnableInspectionsSettings enableInspectionsSettings,
      IAspAutoDisabledSettings aspAutoDisabledSettings,
      IOptionsDialogViewOwner optionsUtils,
      IdeCustomization ideCustomization,
      IssuesThrottlingCounts issuesThrottlingCounts,
      [NotNull] IIssuePayloadFilterMatcher payloadMatcher,
      [NotNull] ISolutionStatistics statistics,
      [NotNull] Optional<IDpaAiAssistant> dpaAiAssistant,
      Lifetime lifetime) : base(lifetime, codebaseFilterService, highlightingSettingsService, issuesProvider, actionHost,
      actionDefs, rootDataRuleProvider, rangeStorage, locks, filterByStackFrame, iconHostBase, wordWrapIconModel,
      presentingProcessingStateProvider, buildConfigurationInfo, helpSystem, presentationCollectorHost, etwHostInstaller,
      sqlDisableDevartWarning, enableInspectionsSettings, aspAutoDisabledSettings, optionsUtils, ideCustomization,
      issuesThrottlingCounts, issuesThrottlingCounts.SqlIssuesCount, payloadMatcher, statistics, "Sql",
      actionDefs.GetActionId<SqlIssuesGridContextMenu>(), "DpaSqlOptionsPageId", ourIssuesOrderComparer, HelpId.Dpa_Sql,
      dpaAiAssistant) { myRangeStorage = rangeStorage; }

    protected override void OnActiveNode([CanBeNull] GridIssueNode node) {
      // Clearing the data empties the details panel when the selection is removed.
      if (node == null) {
        mySqlIssueDetails.Data.Value = null;
        return;
      }

      IssueDetailsInfo detailsInfo = node.GetDetailsInfo();
      StackTrace stackTrace = node.StackTrace;
      StringBuilder stringBuilder = new StringBuilder();
      // Null frames are skipped before formatting, and the resulting text fills the stack-trace
      // section of the details.
      IssueEx.AppendIssueStackFrames(stringBuilder, stackTrace.StackFrames.WhereNotNull(), myRangeStorage, false);

      ISolution solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;

      // Command nodes fill the command text and leave the connection string empty, and
      // connection-count nodes do the reverse. A node of any other type leaves the current details
      // unchanged.
      switch (node) {
        case SqlCommandIssueNode commandIssueNode:
          mySqlIssueDetails.Data.Value = new SqlIssueDetailsData(
            string.Empty,
            commandIssueNode.CommandText,
            solution.GetRdProjectId(),
            node.IssueType.PresentName(),
            node.IssueType.PresentDescription(),
            detailsInfo.CustomInfo,
            detailsInfo.Highlightings,
            stringBuilder.ToString()
          );
          break;
        case SqlConnectionCountIssueNode connectionCountIssueNode:
          mySqlIssueDetails.Data.Value = new SqlIssueDetailsData(
            connectionCountIssueNode.ConnectionString,
            string.Empty,
            solution.GetRdProjectId(),
            node.IssueType.PresentName(),
            node.IssueType.PresentDescription(),
            detailsInfo.CustomInfo,
            detailsInfo.Highlightings,
            stringBuilder.ToString()
          );
          break;
      }
    }

    protected override BeIssueDetails CreateBeIssueDetails(IconModel explainWithAiIcon) {
      ISolution solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
      // The assignment inside the return stores the control for later use by OnActiveNode and
      // GetDetailsView.
      return mySqlIssueDetails = new BeSqlIssueDetails(solution.GetRdProjectId(), explainWithAiIcon);
    }

    protected override BeControl GetDetailsView(Lifetime lifetime, IconHostBase iconHostBase,
      IconModel wordWrapIconModel, IdeCustomization ideCustomization) {
      // The empty grid is a spacer. It is docked left in Rider, where the toolbar sits beside the
      // details, and at the bottom elsewhere, where the toolbar sits above them.
      BeToolbar toolbar = new BeToolbar()
        .AddItem(BeControls.GetEmptyGrid().InToolbar("", ideCustomization.IsRider() ? BeDock.Left : BeDock.Bottom))
        .AddItem(GetScrollToInfoButton(lifetime, iconHostBase, mySqlIssueDetails.ScrollTo))
        .AddItem(GetScrollToCustomInfoButton(lifetime, iconHostBase, mySqlIssueDetails.ScrollTo,
          Strings.DetailsView_ScrollToSql))
        .AddItem(GetScrollToStacktraceButton(lifetime, iconHostBase, mySqlIssueDetails.ScrollTo))
        .AddItem(GetScrollToEndButton(lifetime, iconHostBase, mySqlIssueDetails.ScrollTo))
        .AddItem(new BeSeparator())
        .AddItem(GetWordWrapButton(lifetime, wordWrapIconModel, mySqlIssueDetails.WordWrap))
        .AddItem(new BeSeparator())
        .AddItem(GetPreviousOccurenceButton(lifetime, iconHostBase, ideCustomization,
          mySqlIssueDetails.StacktracePrevious))
        .AddItem(GetNextOccurenceButton(lifetime, iconHostBase, ideCustomization,
          mySqlIssueDetails.StacktraceNext));

      // Outside Rider, a collapsed search box with an absent width and a constant height is added
      // to the toolbar. It stays hidden.
      if (!ideCustomization.IsRider()) {
        var searchBox = new BeSearchBox {
          Visible = { Value = ControlVisibility.Collapsed },
        };
        toolbar.AddItem(searchBox.WithFixedSize(
          BeControlSizes.GetSize(BeControlSizeType.Absent, BeControlSizeType.Constant)
        ));
      }

      // In Rider the grid is horizontal, so the toolbar forms a column to the left of the details.
      // Elsewhere it is vertical, with the toolbar on top. In both cases the toolbar takes its
      // content size and the details fill the rest.
      return BeControls.GetEmptyGrid(ideCustomization.IsRider() ? GridOrientation.Horizontal : GridOrientation.Vertical)
        .AddElements(
          (toolbar, BeSizingType.Content),
          (mySqlIssueDetails.WithMargin(
            BeMargins.Create(BeMarginType.AlphaTop,
              marginLeft: MarginSize.Zero
            )
          ), BeSizingType.Fill)
        );
    }

    /// <summary>
    /// Each SQL issue type is mapped to its node class, and the issue is cast to the generic form
    /// with the payload types that class expects.
    /// </summary>
    protected override GridIssueNode GetIssueNode(Issue issue) {
      switch (issue.Type) {
        case IssueType.SqlCommandCount:
          return new SqlCommandCountIssueNode((Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>)issue);
        case IssueType.SqlRecordCount:
          return new SqlRecordCountIssueNode((Issue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload>)issue);
        case IssueType.SqlConnectionCount:
          return new SqlConnectionCountIssueNode(
            (Issue<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload>)issue);
        case IssueType.SqlCommandDuration:
          return new SqlCommandDurationIssueNode((Issue<SqlCommandTextIssuePayload, DurationOccurrencePayload>)issue);
        default:
          // Any type not listed above, including any later addition to IssueTypes, fails here
          // instead of producing a node.
          throw new ApplicationException($"unsupported issue type: {issue.Type}");
      }
    }

    protected override string NoIssuesText => Strings.IssuesToolWindow_Sql_NoIssuesText;
    /// <summary>
    /// The SQL issue types come from IssueTypeEx.SqlIssues.
    /// </summary>
    protected override IssueType[] IssueTypes => global::DPA.Core.Model.IssueTypeEx.SqlIssues;

    public class IssuesOrderComparer : IComparer<GridIssueNode> {
      /// <summary>
      /// Compares the enum values numerically and returns -1, 0 or 1.
      /// </summary>
      public static int Compare(IssueType x, IssueType y) {
        if (x < y) return -1;
        if (x > y) return 1;
        return 0;
      }

      /// <summary>
      /// Arguments are swapped in both steps, so nodes are sorted by issue type in descending
      /// order, then by the node's own CompareTo in descending order. For two connection-count
      /// nodes with last counts 3 and 7, y.CompareTo(x) returns 1 for x = 3, so the node with 7
      /// comes first.
      /// </summary>
      public int Compare(GridIssueNode x, GridIssueNode y) {
        int res = Compare(y.IssueType, x.IssueType);
        return res == 0 ? y.CompareTo(x) : res;
      }
    }
  }
}
