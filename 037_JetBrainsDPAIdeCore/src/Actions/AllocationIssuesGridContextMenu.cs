/*
 * Declares the context menu for the allocation issues grid. The constructor parameters name its
 * entries in order, and the two Separator parameters divide them into three sections. The
 * constructor body is empty.
 */
using DPA.Core.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{

  [ActionGroup(ActionGroupInsertStyles.None)]
  public class AllocationIssuesGridContextMenu : IAction
  {
    public AllocationIssuesGridContextMenu(ShowStacktraceAction showStacktrace,
      NavigateToMethodAction navigateToMethod, IgnoreIssueSubmenu ignoreSubmenu,
      Separator separator0, FindIssuesAction findIssuesAction, Separator separator1, CopySummaryAction copy,
      CopySummaryWithCallStackAction copyWithCallStack) { }
  }
}
