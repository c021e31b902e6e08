/*
 * Produces the suppress quick-fix menu for a highlighting. It collects the issues behind the
 * highlighting, groups them by IssueType, then walks the InspectionsSuppressTree depth first,
 * adding DisableWithAttributeAction intentions to one shared list. An issue node adds the actions
 * its type's suppressor offers plus a whole-type action. A group node adds its own action only
 * when some descendant produced one. All items go under a Suppress submenu placed after the
 * quick-fix anchors, and the anchor moves forward after each group so items keep tree order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.ReSharper.Feature.Services.Bulbs;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.UI.RichText;
using JetBrains.Util;
using DPA.Core.Assembler;
using DPA.Core.PsiComponents;
using DPA.Core.Model;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Resources;
using DPA.Core.Util;
using DPA.Core.resources.DpaCore.ThemedIcons;
using ReQueryable = System.Collections.Generic.IEnumerable<JetBrains.ReSharper.Feature.Services.Intentions.IntentionAction>;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// RootAnchor sits right after the standard quick-fix anchor and SecondAnchor right after
  /// RootAnchor, fixing the order of these menu entries.
  /// </summary>
  public static class DpaQuickFixAnchors
  {
    [NotNull]
    public static readonly InvisibleAnchor RootAnchor = IntentionsAnchors.QuickFixesAnchor.CreateNext();
    [NotNull]
    public static readonly InvisibleAnchor SecondAnchor = RootAnchor.CreateNext();
  }

  [UsedImplicitly]
  public class SuppressActionsGenerator
  {
    private readonly FrameAggregator myFrameAggregator;

    private readonly IIssueTypeServiceLocator<IIssueTypeSuppressor> myIssueTypeSuppressorServiceLocator;

    public SuppressActionsGenerator(
      [NotNull] FrameAggregator frameAggregator,
      [NotNull] IIssueTypeServiceLocator<IIssueTypeSuppressor> issueTypeSuppressorServiceLocator)
    {
      myFrameAggregator = frameAggregator ?? throw new ArgumentNullException(nameof(frameAggregator));
      myIssueTypeSuppressorServiceLocator = issueTypeSuppressorServiceLocator ?? throw new ArgumentNullException(nameof(issueTypeSuppressorServiceLocator));
    }

    public ReQueryable Generate(FrameInfosHighlighting highlighting)
    {
      var result = new List<IntentionAction>();

      var issues = HighlightingEx.CollectIssues(highlighting, myFrameAggregator);

      if (ourLogger.IsTraceEnabled())
      {
        ourLogger.Trace("Generate, HL: {0}, issues.C: {1}", highlighting, issues.Count);
      }

      // With no issues there is no menu at all, so an empty sequence is returned before any anchor
      // is built.
      if (issues.IsNullOrEmpty())
      {
        return Enumerable.Empty<IntentionAction>();
      }

      var issuesByType = issues.GroupBy(a => a.Type).ToDictionary(a => a.Key, a => a.ToList());

      var groupAnchor = new InvisibleAnchor(new SubmenuAnchor(DpaQuickFixAnchors.RootAnchor, Strings.Suppress_RootMenuActionText, DpaCoreThemedIcons.ToolWindowIcon.Id),
                                            BulbMenuAnchors.SecondClassContextItems.Position, true);

      // Returns true when this node or any descendant added at least one action. It captures
      // result and groupAnchor and changes both across recursive calls.
      bool Handler(InspectionsSuppressTree.Node node)
      {
        switch (node)
        {
          case InspectionsSuppressTree.GroupNode group:
          {
            // Uses the non-short-circuit | so every child is visited and emits its actions, even
            // after an earlier child has returned true.
            var anySubActionsExists = group.Children.Aggregate(false, (current, child) => current | Handler(child));
            if (anySubActionsExists)
            {
              // The group action is added after its children's, so it follows its descendants'
              // actions in the list.
              result.Add(
                new DisableWithAttributeAction(group.ActionText, node.Key, node.Description, highlighting)
                  .ToQuickFixIntention(groupAnchor, node.Icon));
            }

            // Moves the shared anchor forward after every group, even one that produced nothing,
            // so later items land in the next slot.
            groupAnchor = groupAnchor.CreateNext(true);

            return anySubActionsExists;
          }
          case InspectionsSuppressTree.IssueNode issueNode:
          {
            // Issue types with no collected issues are skipped and report no action to their
            // parent group.
            if (!issuesByType.TryGetValue(issueNode.IssueType, out var issues))
            {
              return false;
            }

            // The suppressor calls back once for each intention it offers. Each call becomes an
            // action tagged with the issue type and the suppressor's message.
            myIssueTypeSuppressorServiceLocator[issueNode.IssueType]
              .GetIntentions(issues,
                             (text, message) => result.Add(new DisableWithAttributeAction(text,
                                                                                          node.Key,
                                                                                          node.Description,
                                                                                          highlighting,
                                                                                          issueNode.IssueType,
                                                                                          message)
                                                             .ToQuickFixIntention(groupAnchor, node.Icon)));

            var text = string.Format(Strings.Suppress_IssueTypeActionText_Template, issueNode.IssueType.PresentName());
            result.Add(new DisableWithAttributeAction(text, node.Key, node.Description, highlighting)
                         .ToQuickFixIntention(groupAnchor, node.Icon));

            return true;
          }
        }

        // Reached only for a node that is neither a group node nor an issue node.
        throw new ApplicationException("Unknown node type: " + node.GetType().FullName);
      }

      // Starts the walk at the tree root; its boolean result is unused because result already
      // holds every action.
      Handler(InspectionsSuppressTree.All);

      return result;
    }

    private static readonly ILogger ourLogger = JetBrains.Util.Logging.Logger.GetLogger<SuppressActionsGenerator>();
  }
}
