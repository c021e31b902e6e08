/*
 * Shows memory allocation issues in a tool window built on IssuesToolWindowBase, supplying the
 * allocation-specific parts. GetIssueNode wraps each issue in an AllocationIssueNode, and the
 * static comparer orders those nodes. OnActiveNode fills the details control with the selected
 * node's text, highlightings and stack trace. CreateBeIssueDetails creates that details control
 * and keeps it in a field. GetDetailsView and OnActiveNode both read that field, so they depend on
 * it having been created first.
 */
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
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.Help;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.DPA.Ide.Core.DpaPresentationScope;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;
using System.Collections.Generic;
using System.Text;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  [UsedImplicitly]
  public class AllocationIssuesToolWindow : IssuesToolWindowBase
  {
    /// <summary>
    /// Assigned by CreateBeIssueDetails; the toolbar buttons scroll and wrap this control, and
    /// OnActiveNode updates its data.
    /// </summary>
    private BeAllocationIssueDetails myAllocationIssueDetails;
    private readonly ModifiedRangeStorage myRangeStorage;
    /// <summary>
    /// Forwards every service to the base along with the allocation settings: the allocation share
    /// of the throttling counts, the "Allocation" name, the grid context menu action id, the
    /// options page id, the shared reversing comparer and the allocation help page.
    /// </summary>
    public AllocationIssuesToolWindow(
      ICodebaseFilterService codebaseFilterService,
      IHighlightingSettingsService highlightingSettingsService,
      IReadyIssuesProvider issuesProvider,
      ActionGroupHost actionHost,
      IActionDefs actionDefs,
      BeControlsDataRuleProvider rootDataRuleProvider,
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
      [NotNull] IIssuePayloadFilterMatcher payloadMatcher, [NotNull] ISolutionStatistics statistics,
      [NotNull] Optional<IDpaAiAssistant> dpaAiAssistant,
      Lifetime lifetime)
      : base(
        lifetime, codebaseFilterService, highlightingSettingsService, issuesProvider, actionHost, actionDefs,
        rootDataRuleProvider, rangeStorage, locks, filterByStackFrame, iconHostBase, wordWrapIconModel,
        presentingProcessingStateProvider, buildConfigurationInfo, helpSystem, presentationCollectorHost,
        etwHostInstaller, sqlDisableDevartWarning, enableInspectionsSettings, aspAutoDisabledSettings, optionsUtils,
        ideCustomization, issuesThrottlingCounts, issuesThrottlingCounts.AllocationIssuesCount, payloadMatcher,
        statistics, "Allocation", ActionDefEx.GetActionId<AllocationIssuesGridContextMenu>(actionDefs),
        "DpaMemoryAllocationsOptionsPageId", ourIssuesOrderComparer, HelpPages.AnalyzeAllocationPage,
        dpaAiAssistant)
    {
      // Kept here as well because OnActiveNode passes it to the stack frame formatter.
      myRangeStorage = rangeStorage;
    }

    /// <summary>
    /// Reverses the nodes' own ordering: Compare returns y.CompareTo(x), so if node A compares
    /// greater than node B, A is placed before B. A null y returns -1, which places x ahead of it.
    /// </summary>
    public class IssuesOrderComparer : IComparer<GridIssueNode>
    {
      public int Compare(GridIssueNode x, GridIssueNode y)
      {
        if (y == null)
          return -1;

        return y.CompareTo(x);
      }
    }

    protected override void OnActiveNode(GridIssueNode node)
    {
      // With no selected node, the details data is cleared rather than left showing the previous
      // issue.
      if (node == null)
      {
        myAllocationIssueDetails.Data.Value = null;
        return;
      }

      var stackTrace = node.StackTrace;
      var sc = new StringBuilder();
      // Null frames are dropped before formatting, and the stack text goes into its own builder so
      // it can be passed as a separate field of the details data.
      IssueEx.AppendIssueStackFrames(sc, stackTrace.StackFrames.WhereNotNull(), myRangeStorage, false);
      var details = node.GetDetailsInfo();
      // The name and description come from the issue type, the custom text and its highlightings
      // come from the node's details info, and the last argument is the formatted stack trace.
      myAllocationIssueDetails.Data.Value = new AllocationIssueDetailsData(
        node.IssueType.PresentName(),
        node.IssueType.PresentDescription(),
        details.CustomInfo,
        details.Highlightings,
        sc.ToString());
    }

    protected override BeIssueDetails CreateBeIssueDetails(IconModel explainWithAiIcon)
    {
      // The details control needs the current solution's Rd project id, which is taken from the
      // shell-level SolutionsManager.
      var solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
      // Assigns and returns in one expression, so the field and the caller hold the same instance.
      return myAllocationIssueDetails = new BeAllocationIssueDetails(solution.GetRdProjectId(), explainWithAiIcon);
    }

    protected override BeControl GetDetailsView(
      Lifetime lifetime,
      IconHostBase iconHostBase,
      IconModel wordWrapIconModel,
      IdeCustomization ideCustomization)
    {
      // Every toolbar button acts on signals of myAllocationIssueDetails, so that field must
      // already be set when this runs. In Rider the toolbar docks right; otherwise it docks left.
      var toolbar = BeControls.GetEmptyGrid(GridOrientation.Horizontal)
                              .InToolbar("", ideCustomization.IsRider() ? BeDock.Right : BeDock.Left)
                              .AddItem(GetScrollToInfoButton(lifetime, iconHostBase, myAllocationIssueDetails.ScrollTo))
                              .AddItem(GetScrollToStacktraceButton(lifetime, iconHostBase, myAllocationIssueDetails.ScrollTo))
                              .AddItem(GetScrollToEndButton(lifetime, iconHostBase, myAllocationIssueDetails.ScrollTo))
                              .AddItem(new BeSeparator(GridOrientation.Horizontal))
                              .AddItem(GetWordWrapButton(lifetime, wordWrapIconModel, myAllocationIssueDetails.WordWrap))
                              .AddItem(new BeSeparator(GridOrientation.Horizontal))
                              .AddItem(GetPreviousOccurenceButton(
                                lifetime, iconHostBase, ideCustomization,
                                myAllocationIssueDetails.StacktracePrevious))
                              .AddItem(GetNextOccurenceButton(
                                lifetime, iconHostBase, ideCustomization,
                                myAllocationIssueDetails.StacktraceNext));

      // Outside Rider, a search box with the Height26 by Width200 fixed size is appended to the
      // toolbar.
      if (!ideCustomization.IsRider())
      {
        var beSearchBox = new BeSearchBox(Place.ToolbarButton) {Visible = {Value = ControlVisibility.Visible}};
        var beControl = beSearchBox.WithFixedSize(
          BeControlSizes.GetSize(BeControlSizeType.Height26, BeControlSizeType.Width200));

        toolbar.AddItem(beControl);
      }

      // Rider stacks the toolbar and details vertically, while other hosts place them side by
      // side. The toolbar takes minimum size and the details control takes the main share.
      return BeControls
        .GetEmptyGrid(ideCustomization.IsRider()
          ? GridOrientation.Vertical
          : GridOrientation.Horizontal)
        .AddElements((toolbar, BeSizingType.Minimum),
          (myAllocationIssueDetails, BeSizingType.Main));
    }

    /// <summary>
    /// The cast requires the issue to carry allocation payloads; an issue with other payload types
    /// makes it throw InvalidCastException.
    /// </summary>
    protected override GridIssueNode GetIssueNode(Issue issue)
    {
      return new AllocationIssueNode((Issue<AllocationIssuePayload, AllocationOccurrencePayload>) issue);
    }
    /// <summary>
    /// Because it is static, it is initialised before any instance constructor runs, so the base
    /// constructor call can use it even though it is declared further down.
    /// </summary>
    private static readonly IComparer<GridIssueNode> ourIssuesOrderComparer = new IssuesOrderComparer();

    protected override string NoIssuesText => Strings.IssuesToolWindow_MemoryAllocations_NoIssuesText;
    protected override IssueType[] IssueTypes => global::DPA.Core.Model.IssueTypeEx.AllocationIssues;
  }
}
