/*
 * Bulb action that opens the Database tool-window tab, filtered to one highlighting's stack
 * frames. Both IsAvailable and the null-returning GetIntentionAction factory offer it only when
 * the marker is valid and the frame ids carry SqlCommandCount, SqlRecordCount, SqlConnectionCount
 * or SqlCommandDuration issues. Executing it logs a statistics event and then applies the filter
 * through the returned delegate.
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
    public class ShowRelatedSqlIssues : QuickFixBase, IReadOnlyBulbAction
    {
        private readonly FrameInfosHighlighting myFrameInfosHighlighting;

        public ShowRelatedSqlIssues(FrameInfosHighlighting frameInfosHighlighting)
        {
            myFrameInfosHighlighting = frameInfosHighlighting;
        }

        public override string Text => Resources.Strings.ViewSqlIssuesActionText;

        protected override Action<ITextControl> ExecutePsiTransaction(ISolution solution, IProgressIndicator progress)
        {
            // The statistic is recorded before the delegate is returned. The filter itself is
            // applied later, when the base class runs the delegate.
            solution.GetComponent<ISolutionStatistics>().ShowRelatedIssuesAction();
            return _ =>
            {
                myFrameInfosHighlighting.FilterByStackFrame.Apply(
                    myFrameInfosHighlighting.FrameInfos.Select(b => b.Id),
                    JetBrains.Rider.Model.ToolWindowTab.Database, solution);
            };
        }

        public override bool IsAvailable(IUserDataHolder cache)
        {
            return HasDatabaseIssues(myFrameInfosHighlighting);
        }

        private static bool HasDatabaseIssues(FrameInfosHighlighting frameInfosHighlighting)
        {
            var issueTypes = frameInfosHighlighting.FilterByStackFrame.IssueTypes(
                frameInfosHighlighting.FrameInfos.Select(a => a.Id));
            // Any one of the four SQL issue types is enough; for example, only SqlConnectionCount
            // among the frames still makes the action available. The IssueTypes query runs whether
            // or not the marker is valid.
            return frameInfosHighlighting.Marker.IsValid &&
                   (issueTypes.Contains(IssueType.SqlCommandCount) ||
                    issueTypes.Contains(IssueType.SqlRecordCount) ||
                    issueTypes.Contains(IssueType.SqlConnectionCount) ||
                    issueTypes.Contains(IssueType.SqlCommandDuration));
        }

        public override IEnumerable<IntentionAction> CreateBulbItems()
        {
            return this.ToQuickFixIntentions(DpaQuickFixAnchors.RootAnchor);
        }

        public static IntentionAction GetIntentionAction(FrameInfosHighlighting frameInfosHighlighting)
        {
            if (!HasDatabaseIssues(frameInfosHighlighting))
            {
                return null;
            }

            // The new instance keeps a reference to the highlighting, so its frames and marker are
            // read again when IsAvailable or the delegate runs.
            return new IntentionAction(new ShowRelatedSqlIssues(frameInfosHighlighting),
                DpaCoreThemedIcons.Sql.Id, DpaQuickFixAnchors.RootAnchor);
        }

        public bool IsReadOnly => true;
    }
}
