/*
 * Declares the context menu for the ASP issues grid. Its entries are the same as the allocation
 * grid's, listed in order by the constructor parameters and split into sections by two separators.
 */
using DPA.Core.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{

  [ActionGroup(ActionGroupInsertStyles.None)]
  public class AspIssuesGridContextMenu : IAction
  {
    public AspIssuesGridContextMenu(ShowStacktraceAction showStacktrace,
      NavigateToMethodAction navigateToMethod, IgnoreIssueSubmenu ignoreSubmenu,
      Separator separator0, FindIssuesAction findIssuesAction, Separator separator1,
      CopySummaryAction copy, CopySummaryWithCallStackAction copyWithCallStack) { }
  }
}
