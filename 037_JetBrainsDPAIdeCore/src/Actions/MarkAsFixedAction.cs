/*
 * Menu entry bound to Delete that marks every selected issue as fixed. It needs two things from
 * the data context: the selected issue nodes and a MarkAsFixed callback that does the actual
 * marking.
 */
using System;
using DPA.Core.Actions;
using DPA.Core.Model.Id;
using DPA.Core.Resources;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_MarkAsFixedActionText), DefaultShortcutText = "Delete")]
  public class MarkAsFixedAction : IExecutableAction
  {
    public bool Update(IDataContext context, JetBrains.Application.UI.Actions.ActionPresentation presentation,
      JetBrains.Application.UI.Actions.DelegateUpdate nextUpdate)
    {
      // Both the node list and the callback must be non-null for the entry to be enabled.
      return context.CheckAllNotNull(DpaDataConstants.MultipleIssueNodes, DpaDataConstants.MarkAsFixed);
    }

    public void Execute(IDataContext context, JetBrains.Application.UI.Actions.DelegateExecute nextExecute)
    {
      var issueNodes = context.GetData(DpaDataConstants.MultipleIssueNodes);
      var markAsFixed = context.GetData(DpaDataConstants.MarkAsFixed);
      // Execute repeats the check so that it returns without side effects if either value is
      // missing.
      if (issueNodes == null || markAsFixed == null)
      {
        return;
      }

      var solution = context.GetData(ProjectModelDataConstants.SOLUTION);
      // The solution is optional here. Without it, issues are still marked but no statistics are
      // recorded.
      var solutionStatistics = solution?.GetComponent<global::DPA.Core.Session.ISolutionStatistics>();
      foreach (var issueNode in issueNodes)
      {
        // Each node gets one callback call with its IssueId and one statistic for its IssueType.
        // Three selected nodes, for example, give three of each.
        markAsFixed(issueNode.IssueId);
        solutionStatistics?.MarkAsFixedAction(issueNode.IssueType);
      }
    }
  }
}
