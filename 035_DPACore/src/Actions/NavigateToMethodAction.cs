/*
 * An IDE action that takes the one issue node an issue grid handed over, passes its issue type to
 * the solution's ISolutionStatistics.NavigateToMethodAction, and then hands control on to the next
 * handler in the chain.
 */
using DPA.Core.Resources;
using DPA.Core.Session;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace DPA.Core.Actions
{
  /// <summary>
  /// The grid's default action: goes to the method the selected issue was raised in.
  /// </summary>
  [Action(typeof(Strings), nameof(Strings.NavigateToMethodActionText))]
  public class NavigateToMethodAction : IExecutableAction
  {
    /// <summary>
    /// The action is offered only while the context holds a single issue node; the multiple-node
    /// constant plays no part.
    /// </summary>
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) =>
      context.GetData(DpaDataConstants.SingleIssueNode) != null;

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var issueNode = context.GetData(DpaDataConstants.SingleIssueNode);
      // Without a node it returns before nextExecute, so later handlers in the chain don't run
      // either.
      if (issueNode == null)
        return;
      // With no solution in the context the statistics call is skipped, but nextExecute below
      // still runs.
      context.GetData(ProjectModelDataConstants.SOLUTION)?.GetComponent<ISolutionStatistics>().NavigateToMethodAction(issueNode.IssueType);
      nextExecute();
    }
  }
}
