/*
 * Menu entry that opens one stack trace view for each selected issue. Update requires both a
 * solution and the selected issue nodes. Execute checks each again and returns early if either is
 * missing.
 */
using System.Text;
using DPA.Core;
using DPA.Core.Actions;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.Resources;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.DPA.Ide.Core;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.ShowStacktraceActionText))]
  public class ShowStacktraceAction : IExecutableAction
  {
    public bool Update(IDataContext context, JetBrains.Application.UI.Actions.ActionPresentation presentation,
      JetBrains.Application.UI.Actions.DelegateUpdate nextUpdate)
    {
      // Both the solution and the selected issue nodes must be present for the entry to be
      // enabled.
      return context.CheckAllNotNull(ProjectModelDataConstants.SOLUTION, DpaDataConstants.MultipleIssueNodes);
    }

    public void Execute(IDataContext context, JetBrains.Application.UI.Actions.DelegateExecute nextExecute)
    {
      var solution = context.GetData(ProjectModelDataConstants.SOLUTION);
      if (solution == null)
      {
        return;
      }

      var issueNodes = context.GetData(DpaDataConstants.MultipleIssueNodes);
      if (issueNodes == null)
      {
        return;
      }

      var solutionStatistics = solution.GetComponent<ISolutionStatistics>();
      foreach (var issueNode in issueNodes)
      {
        var stackTrace = issueNode.StackTrace;
        // A new builder for each node keeps each view's text separate.
        var stringBuilder = new StringBuilder();
        // Null stack frames are filtered out before formatting. The frames are rendered with the
        // context's ModifiedRangeStorage and the false flag.
        stringBuilder.AppendIssueStackFrames(stackTrace.StackFrames.WhereNotNull(),
          context.GetData(DpaDataConstants.ModifiedRangeStorage), false);
        // The node's StackTraceTabName becomes the title of the shown stack trace.
        var stacktraceText = issueNode.StackTraceTabName;
        // If no ISolutionScopeComponent or presenter exists, nothing is shown, but the statistic
        // below is still recorded.
        solution.TryGetComponent<ISolutionScopeComponent>()?.StacktracePresenter?.ShowStacktrace(stacktraceText,
          stringBuilder.ToString());
        // One call-stack-opened event is counted per node shown.
        solutionStatistics.IssueCallStackOpenedAction(issueNode.IssueType);
      }
    }
  }
}
