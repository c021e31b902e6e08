/*
 * Submenu, titled from a resource string, for ignoring issues. It lists hide-smaller,
 * mark-as-fixed, the exclude-from-list group, a separator and the learn-more help entry, in that
 * order.
 */
using DPA.Core.Actions;
using DPA.Core.Resources;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

namespace JetBrains.DPA.Ide.Core.Actions
{
  [ActionGroup(ActionGroupInsertStyles.Submenu,
    TextResourceType = typeof(Strings), TextResourceName = nameof(Strings.Ignore_ActionGroupText))]
  public class IgnoreIssueSubmenu : IAction
  {
    public IgnoreIssueSubmenu(HideSmallerAction hideSmallerAction, MarkAsFixedAction markAsFixedAction,
      ExcludeFromIssueListGroup markAsFailure, Separator separator0,
      LearnMoreAboutIgnoreAction learnMoreAboutIgnoreAction) { }
  }
}
