/*
 * Copies the summaries of all selected issue nodes to the clipboard as one text. Update enables
 * the action only when both the multiple-nodes data and a clipboard component are present. Execute
 * adds each node's summary in turn and, when a solution is in the context, records one statistics
 * event per node with its issue type.
 */
using System.Collections.Generic;
using System.Text;
using DPA.Core.Actions;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.Resources;
using DPA.Core.Session;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.Common.Util;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Util;
#nullable disable
namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof (Strings), "CopyDetailsActionText", DefaultShortcutText = "Ctrl+C")]
  public class CopySummaryAction : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) => Are.AllNotNull(context.GetData<IEnumerable<IssueNode>>(DpaDataConstants.MultipleIssueNodes), context.TryGetComponent<Clipboard>());

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      IEnumerable<IssueNode> data = context.GetData<IEnumerable<IssueNode>>(DpaDataConstants.MultipleIssueNodes);
      if (data == null)
        return;
      StringBuilder output = new StringBuilder();
      bool isFirst = true;
      ISolution solution = context.GetData<ISolution>(ProjectModelDataConstants.SOLUTION);
      // Statistics are optional: with no solution in the context, nothing is recorded, but copying
      // still works.
      ISolutionStatistics statistics = solution != null ? solution.GetComponent<ISolutionStatistics>() : (ISolutionStatistics) null;
      foreach (IssueNode issueNode in data)
      {
        // The separator goes before every node except the first. Two nodes give: summary, blank
        // line, dashes, blank line, summary. Nothing is added after the last node.
        if (!isFirst)
        {
          output.AppendLine();
          output.AppendLine("----------");
          output.AppendLine();
        }
        isFirst = false;
        issueNode.AppendSummary(output);
        statistics?.CopySummaryAction(issueNode.IssueType);
      }
      // An empty selection still sets the clipboard, to an empty string.
      context.GetComponent<Clipboard>().SetText(output.ToString());
    }
  }
}
