/*
 * Copies each selected issue node's summary followed by its call stack to the clipboard. It is
 * enabled under the same conditions as the summary-only copy. Nodes are joined by a dash
 * separator, frames are formatted by IssueEx together with the modified-range storage from the
 * context, and one statistics event is recorded per node.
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
  [Action(typeof (Strings), "CopyDetailsAndStackTraceActionText", DefaultShortcutText = "Ctrl+Shift+C")]
  public class CopySummaryWithCallStackAction : IExecutableAction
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
      ISolutionStatistics statistics = solution != null ? solution.GetComponent<ISolutionStatistics>() : (ISolutionStatistics) null;
      foreach (IssueNode issueNode in data)
      {
        // Unlike the summary-only copy, no blank line is written before the dashes.
        if (!isFirst)
        {
          output.AppendLine("----------");
          output.AppendLine();
        }
        isFirst = false;
        issueNode.AppendSummary(output);
        // A blank line separates the summary from its stack frames.
        output.AppendLine();
        // StackTrace is dereferenced directly, so every node must carry one. Null frames are
        // filtered out before formatting, and the range storage is taken from the same data
        // context as the nodes.
        IssueEx.AppendIssueStackFrames(output, issueNode.StackTrace.StackFrames.WhereNotNull<StackFrame>(), context.GetData<ModifiedRangeStorage>(DpaDataConstants.ModifiedRangeStorage), true);
        // Recorded under the same statistics call as the summary-only copy, once per node.
        statistics?.CopySummaryAction(issueNode.IssueType);
      }
      context.GetComponent<Clipboard>().SetText(output.ToString());
    }
  }
}
