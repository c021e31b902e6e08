/*
 * Builds the ASP.NET issues tool window on top of the shared issues window base, passing it the
 * ASP issue count, context menu, options page, help topic and a reversed sort order. The base gets
 * its details control from CreateBeIssueDetails, which is the only place myIssueDetails is
 * assigned, so GetDetailsView and OnActiveNode rely on it having run first. When the active grid
 * row changes, OnActiveNode formats the node's stack frames and pushes name, description, custom
 * info, highlightings and stack text into that control. GetIssueNode turns each of the three ASP
 * duration issue types into a grid node with its own detail wording.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DPA.Core;
using DPA.Core.Actions;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing;
using DPA.Core.Resources;
using DPA.Core.resources.DpaCore.ThemedIcons;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.Help;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised;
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
using JetBrains.UI.Icons;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.Presentation
{
    [UsedImplicitly]
    public class AspIssuesToolWindow : IssuesToolWindowBase
    {
        /// <summary>
        /// Single shared instance, handed to the base constructor as the order for grid rows.
        /// </summary>
        private static readonly IComparer<GridIssueNode> ourIssuesOrderComparer = new IssuesOrderComparer();

        /// <summary>
        /// Reverses the nodes' own ordering: Compare(x, y) returns y.CompareTo(x), so if
        /// x.CompareTo(y) is negative the result is positive and x sorts after y, giving descending
        /// order.
        /// </summary>
        public class IssuesOrderComparer : IComparer<GridIssueNode>
        {
            public int Compare(GridIssueNode x, GridIssueNode y)
            {
                return y.CompareTo(x);
            }
        }

        /// <summary>
        /// Forwards every dependency to the base and adds the ASP-specific settings: the ASP share
        /// of the throttling counts, the "Asp" key, the ASP grid context menu action id, the ASP
        /// options page id, the descending comparer, the issues help id and no AI assistant.
        /// </summary>
        public AspIssuesToolWindow(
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
            IPresentationCollectorHost etwPresentationCollectorHost,
            IEtwHostInstaller etwHostInstaller,
            SqlDisableDevartWarning sqlDisableDevartWarning,
            IEnableInspectionsSettings enableInspectionsSettings,
            IAspAutoDisabledSettings aspAutoDisabledSettings,
            IOptionsDialogViewOwner optionsUtils,
            IdeCustomization ideCustomization,
            IssuesThrottlingCounts issuesThrottlingCounts,
            [NotNull] IIssuePayloadFilterMatcher payloadMatcher,
            [NotNull] ISolutionStatistics statistics,
            Lifetime lifetime)
            : base(lifetime,
                   codebaseFilterService,
                   highlightingSettingsService,
                   issuesProvider,
                   actionHost,
                   actionDefs,
                   rootDataRuleProvider,
                   rangeStorage,
                   locks,
                   filterByStackFrame,
                   iconHostBase,
                   wordWrapIconModel,
                   presentingProcessingStateProvider,
                   buildConfigurationInfo,
                   helpSystem,
                   etwPresentationCollectorHost,
                   etwHostInstaller,
                   sqlDisableDevartWarning,
                   enableInspectionsSettings,
                   aspAutoDisabledSettings,
                   optionsUtils,
                   ideCustomization,
                   issuesThrottlingCounts,
                   issuesThrottlingCounts.AspIssuesCount,
                   payloadMatcher,
                   statistics,
                   "Asp",
                   actionDefs.GetActionId<AspIssuesGridContextMenu>(),
                   "DpaAspOptionsPageId",
                   ourIssuesOrderComparer,
                   HelpId.DpaIssuesToolWindow,
                   Optional<IDpaAiAssistant>.Null)
        {
            // Kept so OnActiveNode can resolve stack frame locations when formatting the call
            // stack.
            myRangeStorage = rangeStorage;
        }

        protected override void OnActiveNode(GridIssueNode node)
        {
            // With no active row the details pane is cleared rather than left showing the previous
            // issue.
            if (node == null)
            {
                myIssueDetails.Data.Value = null;
                return;
            }

            var callStack = node.StackTrace;
            var text = new StringBuilder();
            // Null frames are dropped before formatting; the range storage is passed so frame
            // positions can be matched against modified code ranges.
            text.AppendIssueStackFrames(callStack.StackFrames.WhereNotNull(), myRangeStorage, false);
            var issueDetailsInfo = node.GetDetailsInfo();

            // All detail content is replaced in one assignment, so the view gets the name,
            // description, info text, its highlighting ranges and the stack text together.
            myIssueDetails.Data.Value = new AllocationIssueDetailsData(
                node.IssueType.PresentName(),
                node.IssueType.PresentDescription(),
                issueDetailsInfo.CustomInfo,
                issueDetailsInfo.Highlightings,
                text.ToString());
        }

        protected override BeIssueDetails CreateBeIssueDetails(IconModel explainWithAiIcon)
        {
            // The project id comes from whichever solution the shell's SolutionsManager holds at
            // the moment the details control is created.
            var solution = Shell.Instance.GetComponent<SolutionsManager>().Solution;
            // Stored in the field as well as returned, because OnActiveNode and GetDetailsView
            // both work through this same instance.
            myIssueDetails = new BeAllocationIssueDetails(
                solution.GetRdProjectId(), explainWithAiIcon);
            return myIssueDetails;
        }

        protected override BeControl GetDetailsView(
            Lifetime lifetime,
            IconHostBase iconHostBase,
            IconModel wordWrapIconModel,
            IdeCustomization ideCustomization)
        {
            // Every toolbar button is bound to a signal or property of myIssueDetails: the three
            // scroll buttons share ScrollTo, word wrap toggles WordWrap and the occurrence buttons
            // step through the stack trace.
            var toolbar = BeControls.GetEmptyGrid()
                .InToolbar("", ideCustomization.IsRider()
                    ? BeDock.Top
                    : BeDock.Fill)
                .AddItem(GetScrollToInfoButton(lifetime, iconHostBase, myIssueDetails.ScrollTo))
                .AddItem(GetScrollToStacktraceButton(lifetime, iconHostBase, myIssueDetails.ScrollTo))
                .AddItem(GetScrollToEndButton(lifetime, iconHostBase, myIssueDetails.ScrollTo))
                .AddItem(new BeSeparator())
                .AddItem(GetWordWrapButton(lifetime, wordWrapIconModel, myIssueDetails.WordWrap))
                .AddItem(new BeSeparator())
                .AddItem(GetPreviousOccurenceButton(lifetime, iconHostBase, ideCustomization,
                    myIssueDetails.StacktracePrevious))
                .AddItem(GetNextOccurenceButton(lifetime, iconHostBase, ideCustomization,
                    myIssueDetails.StacktraceNext));
            // Outside Rider a search box is added, fixed to the default element height and tied to
            // the eternal lifetime rather than the view's lifetime.
            if (!ideCustomization.IsRider())
            {
                var searchBox = new BeSearchBox {Visible = {Value = ControlVisibility.Visible}};
                toolbar.AddItem(searchBox.WithFixedSize(
                    BeControlSizes.GetSize(BeControlSizeType.Height, BeControlSizeType.ElementDefaultSize),
                    Lifetime.Eternal));
            }

            // In Rider the toolbar sits above the details, otherwise beside them; the toolbar
            // takes its natural size and the details control fills the rest.
            var result = BeControls.GetEmptyGrid(ideCustomization.IsRider()
                    ? GridOrientation.Vertical
                    : GridOrientation.Horizontal)
                .AddElements((toolbar, BeSizingType.Auto), (myIssueDetails, BeSizingType.Star));
            return result;
        }

        protected override GridIssueNode GetIssueNode(Issue issue)
        {
            // Each case casts to an issue with an empty issue payload and a duration occurrence
            // payload, so an issue of one of these types carrying other payloads fails the cast.
            switch (issue.Type)
            {
                case IssueType.AspControllerActionDuration:
                    return new AspDurationIssueNode((Issue<EmptyIssuePayload, DurationOccurrencePayload>) issue,
                        Strings.IssueNode_Details_TheAspControllerActionCommandWasExecuted);
                case IssueType.AspHandlerDuration:
                    return new AspDurationIssueNode((Issue<EmptyIssuePayload, DurationOccurrencePayload>) issue,
                        Strings.IssueNode_Details_TheAspHandlerWasExecuted);
                case IssueType.AspViewComponentDuration:
                    return new AspDurationIssueNode((Issue<EmptyIssuePayload, DurationOccurrencePayload>) issue,
                        Strings.IssueNode_Details_TheAspViewComponentWasExecuted);
            }

            // Any issue type other than the three ASP duration types cannot be shown here and
            // throws.
            throw new ArgumentOutOfRangeException();
        }

        protected override string NoIssuesText => Strings.IssuesToolWindow_Asp_NoIssuesText;

        protected override IssueType[] IssueTypes => global::DPA.Core.Model.IssueTypeEx.AspIssues;

        /// <summary>
        /// Assigned only in CreateBeIssueDetails; null until the base calls it.
        /// </summary>
        private BeAllocationIssueDetails myIssueDetails;
        private readonly ModifiedRangeStorage myRangeStorage;
    }
}
