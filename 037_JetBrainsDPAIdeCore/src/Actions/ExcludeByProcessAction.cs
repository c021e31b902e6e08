/*
 * Menu entry that excludes issues by process. IssuesFilterLogic reads the process name from the
 * node's last session info. That name is shown in quotes and placed in the filter's first field,
 * with '*' for the rest.
 */
using DPA.Core.Actions;
using DPA.Core.Processing.Impl;
using DPA.Core.Resources;
using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [Action(typeof(Strings), nameof(Strings.Ignore_Exclude_ByProcessActionText), DefaultShortcutText = "")]
  public class ExcludeByProcessAction : ExcludeByActionBase
  {
    public ExcludeByProcessAction()
      : base(node => $"'{IssuesFilterLogic.GetProcessNameFromSession(node.LastSessionInfo)}'",
        node => new IssueFilter(IssuesFilterLogic.GetProcessNameFromSession(node.LastSessionInfo), "*", "*", "*")) { }
  }
}
