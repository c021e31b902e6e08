/*
 * Declares the context menu for the SQL issues grid. Besides the shared entries, it places
 * CopySqlInfoTextAction before the two copy-summary actions in the last section.
 */
using DPA.Core.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [ActionGroup(ActionGroupInsertStyles.None)]
  public class SqlIssuesGridContextMenu : IAction
  {
    public SqlIssuesGridContextMenu(ShowStacktraceAction showStacktrace,
      NavigateToMethodAction navigateToMethod, IgnoreIssueSubmenu ignoreSubmenu,
      Separator separator0, FindIssuesAction findIssuesAction, Separator separator1,
      CopySqlInfoTextAction copySqlInfoTextAction, CopySummaryAction copy,
      CopySummaryWithCallStackAction copyWithCallStack) { }
  }
}
