/*
 * Offers a bulb action that switches the Baseline tool-window tab to the allocation issues of one
 * highlighting's frames. The static GetIntentionAction returns null unless the marker is valid and
 * the frame ids map to AllocationClosure, AllocationLoh or AllocationTopSoh. Otherwise it wraps a
 * new instance with the memory allocation icon under the root anchor. Executing the action records
 * a statistics event, then applies the frame filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Session;
using DPA.Core.resources.DpaCore.ThemedIcons;
using JetBrains.Application.Progress;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Bulbs;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.ReSharper.Feature.Services.QuickFixes;
using JetBrains.TextControl;
using JetBrains.Util;

namespace DPA.Core.PsiComponents
{
    public class ShowRelatedMemoryIssues : QuickFixBase, IReadOnlyBulbAction
    {
        private readonly FrameInfosHighlighting myFrameInfosHighlighting;

        public ShowRelatedMemoryIssues(FrameInfosHighlighting frameInfosHighlighting)
        {
            myFrameInfosHighlighting = frameInfosHighlighting;
        }

        public override string Text => Resources.Strings.ViewMemoryAllocationIssuesActionText;

        protected override Action<ITextControl> ExecutePsiTransaction(ISolution solution, IProgressIndicator progress)
        {
            // Same split as the other related-issue actions: statistics are recorded during the
            // transaction step, while the Baseline filter is applied in the returned delegate that
            // runs afterwards.
            solution.GetComponent<ISolutionStatistics>().ShowRelatedIssuesAction();
            return _ =>
            {
                myFrameInfosHighlighting.FilterByStackFrame.Apply(
                    myFrameInfosHighlighting.FrameInfos.Select(b => b.Id),
                    JetBrains.Rider.Model.ToolWindowTab.Baseline, solution);
            };
        }

        public override bool IsAvailable(IUserDataHolder cache)
        {
            return HasMemoryIssues(myFrameInfosHighlighting);
        }

        private static bool HasMemoryIssues(FrameInfosHighlighting frameInfosHighlighting)
        {
            var issueTypes = frameInfosHighlighting.FilterByStackFrame.IssueTypes(
                frameInfosHighlighting.FrameInfos.Select(a => a.Id));
            // One matching issue type is enough. For example, frame ids reporting only
            // AllocationLoh yield true, but only while the marker is valid.
            return frameInfosHighlighting.Marker.IsValid &&
                   (issueTypes.Contains(IssueType.AllocationClosure) ||
                    issueTypes.Contains(IssueType.AllocationLoh) ||
                    issueTypes.Contains(IssueType.AllocationTopSoh));
        }

        public override IEnumerable<IntentionAction> CreateBulbItems()
        {
            // Used when the action is exposed as a quick fix on its own; the bulb provider builds
            // its item through GetIntentionAction instead.
            return this.ToQuickFixIntentions(DpaQuickFixAnchors.RootAnchor);
        }

        public static IntentionAction GetIntentionAction(FrameInfosHighlighting frameInfosHighlighting)
        {
            if (!HasMemoryIssues(frameInfosHighlighting))
            {
                return null;
            }

            return new IntentionAction(new ShowRelatedMemoryIssues(frameInfosHighlighting),
                DpaCoreThemedIcons.MemoryAllocation.Id, DpaQuickFixAnchors.RootAnchor);
        }

        public bool IsReadOnly => true;
    }
}
