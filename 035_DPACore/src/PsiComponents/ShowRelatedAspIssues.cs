/*
 * Bulb action that opens the ASP tool-window tab, filtered to the stack frames of one
 * highlighting. GetIntentionAction is the factory the bulb provider calls. It returns null unless
 * HasAspIssues finds, for a valid marker, at least one of the controller-action, handler or
 * view-component duration issue types among the highlighting's frame ids. Running the action
 * records a statistics event and then applies the filter.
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
    public class ShowRelatedAspIssues : QuickFixBase, IReadOnlyBulbAction
    {
        private readonly FrameInfosHighlighting myFrameInfosHighlighting;

        public ShowRelatedAspIssues(FrameInfosHighlighting frameInfosHighlighting)
        {
            myFrameInfosHighlighting = frameInfosHighlighting;
        }

        public override string Text => Resources.Strings.ViewAspIssuesActionText;

        protected override Action<ITextControl> ExecutePsiTransaction(ISolution solution, IProgressIndicator progress)
        {
            // The statistics call runs inside the transaction step. The filter is applied in the
            // returned delegate, which the base class invokes with the text control afterwards.
            solution.GetComponent<ISolutionStatistics>().ShowRelatedIssuesAction();
            return _ =>
            {
                myFrameInfosHighlighting.FilterByStackFrame.Apply(
                    myFrameInfosHighlighting.FrameInfos.Select(b => b.Id),
                    JetBrains.Rider.Model.ToolWindowTab.Asp, solution);
            };
        }

        public override bool IsAvailable(IUserDataHolder cache)
        {
            return HasAspIssues(myFrameInfosHighlighting);
        }

        private static bool HasAspIssues(FrameInfosHighlighting frameInfosHighlighting)
        {
            // Issue types are looked up before the marker check, so the filter is queried even
            // when the marker is invalid. For example, frames yielding only AspHandlerDuration
            // make this true while the marker is valid.
            var issueTypes = frameInfosHighlighting.FilterByStackFrame.IssueTypes(
                frameInfosHighlighting.FrameInfos.Select(a => a.Id));
            return frameInfosHighlighting.Marker.IsValid &&
                   (issueTypes.Contains(IssueType.AspControllerActionDuration) ||
                    issueTypes.Contains(IssueType.AspHandlerDuration) ||
                    issueTypes.Contains(IssueType.AspViewComponentDuration));
        }

        public override IEnumerable<IntentionAction> CreateBulbItems()
        {
            return this.ToQuickFixIntentions(DpaQuickFixAnchors.RootAnchor);
        }

        public static IntentionAction GetIntentionAction(FrameInfosHighlighting frameInfosHighlighting)
        {
            if (!HasAspIssues(frameInfosHighlighting))
            {
                return null;
            }

            return new IntentionAction(new ShowRelatedAspIssues(frameInfosHighlighting),
                DpaCoreThemedIcons.Asp.Id, DpaQuickFixAnchors.RootAnchor);
        }

        /// <summary>
        /// Reports the action as read-only; execution touches statistics and the tool-window
        /// filter, not the document.
        /// </summary>
        public bool IsReadOnly => true;
    }
}
